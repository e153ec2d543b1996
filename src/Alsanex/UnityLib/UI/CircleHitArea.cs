/*
 * Draws nothing but accepts raycasts only inside the ellipse inscribed in its RectTransform, so
 * clicks in the corners pass through.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Alsanex.UnityLib.UI {

public class CircleHitArea : Graphic, ICanvasRaycastFilter {
	
	private RectTransform _RectTransform;
	
	public bool IsRaycastLocationValid(Vector2 aScreenPoint, Camera aEventCamera) {
		
		Vector2 aLocalCursor;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_RectTransform, aScreenPoint, aEventCamera, out aLocalCursor);

		// Example: pivot (0.5,0.5), a 100×100 rect and cursor (40,30) give (0.4,0.3), length 0.5,
		// which is rejected.
		Vector2 vector = new Vector2 (aLocalCursor.x / _RectTransform.rect.width, aLocalCursor.y / _RectTransform.rect.height) + _RectTransform.pivot - new Vector2 (0.5f, 0.5f);
		float length = vector.magnitude;

		return length < 0.5f;
	}

	protected override void Start() {
		_RectTransform = GetComponent<RectTransform>();
	}
	
	protected override void OnPopulateMesh(VertexHelper aVertexHelper) {
		aVertexHelper.Clear();
	}	

}

}
