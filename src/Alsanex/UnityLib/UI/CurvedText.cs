/*
 * Bends a Text's glyphs along circular arcs around CurvePivot. The base Text builds the usual mesh
 * first. Each glyph's four vertices are then moved so the glyph keeps its distance from the pivot
 * while its horizontal offset becomes arc length, and are turned to follow the curve.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    [AddComponentMenu("UI/Curved Text", 11)]
	public class CurvedText : Text
    {
		[SerializeField]
		private Vector2 _CurvePivot = new Vector2(.5f, 1);
		public Vector2 CurvePivot
		{
			get { return _CurvePivot; }
			set
			{
				if (_CurvePivot != value)
				{
					_CurvePivot = value;
					this.SetVerticesDirty();
				}
			}
		}

		[SerializeField]
		private float _LineBias = .5f;
		public float LineBias
		{
			get { return _LineBias; }
			set
			{
				if (!_LineBias.Equals(value))
				{
					_LineBias = value;
					this.SetVerticesDirty();
				}
			}
		}

		[SerializeField]
		private float _LetterSpacing = 1f;
		public float LetterSpacing
		{
			get { return _LetterSpacing; }
			set
			{
				if (!_LetterSpacing.Equals(value))
				{
					_LetterSpacing = value;
					this.SetVerticesDirty();
				}
			}
		}

		protected override void OnPopulateMesh(VertexHelper aVertexHelper)
		{
			base.OnPopulateMesh(aVertexHelper);

			// The curve pivot relative to the rect pivot, in local units: pivot (0.5, 1) in a 200
			// × 100 rect with a centre pivot gives (0, 50).
			var pivotOffset = Vector2.Scale(_CurvePivot - rectTransform.pivot, rectTransform.rect.size);
			var unitScale = 1f / pixelsPerUnit;

			IList<UILineInfo> lines = cachedTextGenerator.lines;
			IList<UICharInfo> characters = cachedTextGenerator.characters;

			var vertex = new UIVertex();
			var vertex2 = new UIVertex();
			var vertex3 = new UIVertex();
			var vertex4 = new UIVertex();

			var lineIndex = 0;

			// Assumes four vertices per character, in the order of cachedTextGenerator.characters.
			// The line index moves on when a character starts the next line.
			for (int c = 0, charIndex = 0; c < aVertexHelper.currentVertCount; c += 4, ++charIndex)
			{
				if (lineIndex < lines.Count - 1 && charIndex == lines[lineIndex + 1].startCharIdx)
					++lineIndex;

				var line = lines[lineIndex];
				var character = characters[charIndex];

				// The reference point is the glyph's horizontal centre. LineBias 1 keeps
				// cursorPos.y, while 0 moves it half a line height down. Dividing by pixelsPerUnit
				// converts generator coordinates to local units.
				var pixelsPerUnitCharPos = (Vector2)(unitScale * new Vector3(character.cursorPos.x + .5f * character.charWidth, character.cursorPos.y + .5f * (_LineBias - 1) * line.height));
				var delta = pixelsPerUnitCharPos - pivotOffset;

				// The angle is arc length over radius, scaled by LetterSpacing. For delta (10,
				// −50) it is −0.2 rad, and the matrix moves the point to pivot + (9.93, −49.0),
				// still 50 units from the pivot.
				var radianPerUnitDistance = _LetterSpacing * delta.x / delta.y;

				var displacementMatrix =
					Matrix4x4.TRS(new Vector2(pivotOffset.x + delta.y * Mathf.Sin(radianPerUnitDistance), pivotOffset.y + delta.y * Mathf.Cos(radianPerUnitDistance)), Quaternion.AngleAxis(Mathf.Rad2Deg * radianPerUnitDistance, Vector3.back), Vector3.one) *
					Matrix4x4.TRS(-pixelsPerUnitCharPos, Quaternion.identity, Vector3.one);

				aVertexHelper.PopulateUIVertex(ref vertex, c);
				aVertexHelper.PopulateUIVertex(ref vertex2, c + 1);
				aVertexHelper.PopulateUIVertex(ref vertex3, c + 2);
				aVertexHelper.PopulateUIVertex(ref vertex4, c + 3);

				vertex.position = displacementMatrix.MultiplyPoint3x4(vertex.position);
				vertex2.position = displacementMatrix.MultiplyPoint3x4(vertex2.position);
				vertex3.position = displacementMatrix.MultiplyPoint3x4(vertex3.position);
				vertex4.position = displacementMatrix.MultiplyPoint3x4(vertex4.position);

				aVertexHelper.SetUIVertex(vertex, c);
				aVertexHelper.SetUIVertex(vertex2, c + 1);
				aVertexHelper.SetUIVertex(vertex3, c + 2);
				aVertexHelper.SetUIVertex(vertex4, c + 3);
			}
		}
    }
}
