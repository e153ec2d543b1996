/*
 * Draws a ring sector as a UI mesh: the band between InnerRadius and OuterRadius, covering
 * FillAmount of a full turn and turned by Rotation turns. Each setter stores a changed value and
 * marks the vertices dirty. The next UI rebuild then calls OnPopulateMesh, which lays out inner
 * and outer vertex pairs along the arc and joins each neighbouring pair into a quad.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class CircleSectionGraphic : Graphic
    {
        [SerializeField] float _InnerRadius = 0.5f;
        [SerializeField] float _OuterRadius = 1;
        [SerializeField] float _FillAmount = 0.25f;
        [SerializeField] float _Rotation;
        [SerializeField] int _NumSegments = 32;

        public float InnerRadius
        {
            get { return _InnerRadius; }
            set
            {
                // Equals skips the rebuild when the same value is set again. Writes made straight
                // to the serialized fields do not mark the mesh dirty.
                if(!_InnerRadius.Equals(value))
                {
                    _InnerRadius = value;
                    SetVerticesDirty();
                }
            } 
        }

        public float OuterRadius
        {
            get { return _OuterRadius; }
            set
            {
                if (!_OuterRadius.Equals(value))
                {
                    _OuterRadius = value;
                    SetVerticesDirty();
                }
            } 
        }

        public float FillAmount
        {
            get { return _FillAmount; }
            set
            {
                if (!_FillAmount.Equals(value))
                {
                    _FillAmount = value;
                    SetVerticesDirty();
                }
            }
        }

        public float Rotation
        {
            get { return _Rotation; }
            set
            {
                if (!_Rotation.Equals(value))
                {
                    _Rotation = value;
                    SetVerticesDirty();
                }
            }
        }

        public int NumSegments
        {
            get { return _NumSegments; }
            set
            {
                if (!_NumSegments.Equals(value))
                {
                    _NumSegments = value;
                    SetVerticesDirty();
                }
            }
        }

        protected override void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            var rTransform = GetPixelAdjustedRect();
            var color32 = (Color32)color;

            // The segment count is FillAmount × NumSegments rounded up. For example, 0.25 × 32
            // gives 8 segments, each turning 0.25 × 360 / 8 = 11.25 degrees.
            aVertexHelper.Clear();

            // Calculate the number of segments to render
            var fillSegments = Mathf.CeilToInt(_FillAmount * _NumSegments);

            // Calculate the start and end points of a radius
            var a = new Vector2(0, _InnerRadius);
            // The first radius sits at −(Rotation − FillAmount/2) × 360 degrees, and each step
            // turns it further clockwise. With Rotation 0 and FillAmount 0.25, the arc runs from
            // 45 degrees left of straight up to 45 degrees right.
            var b = new Vector2(0, _OuterRadius);

            // Calculate the rotation step per segment
            var rotationStep = _FillAmount * 360.0f / fillSegments;

            // Build the circle section vertex by vertex
            for (int i = 0, vertIndex = -2; i <= fillSegments; ++i, vertIndex += 2)
            {
                // Define the desired rotation of the current segment
                var rotation = Quaternion.Euler(0, 0, -(_Rotation - 0.5f * _FillAmount) * 360 - i * rotationStep);

                // Rotate the inner radius and outer radius
                var rotatedA = (Vector2)(rotation * a);
                var rotatedB = (Vector2)(rotation * b);

                // Calculate the UV vector of the inner vertex and the outer vertex
                var uvA = new Vector2(0.5f + 0.5f * rotatedA.x, 0.5f + 0.5f * rotatedA.y);
                // Radius 1 maps to the unit square's edge, so (0, 1) gives UV (0.5, 1). The same
                // UV places the vertex in the rect, so a non-square rect turns the circle into an
                // ellipse.
                var uvB = new Vector2(0.5f + 0.5f * rotatedB.x, 0.5f + 0.5f * rotatedB.y);

                // Calculate the world space position of each vertex
                var posA = new Vector2(rTransform.x + uvA.x * rTransform.width, 
                    rTransform.y + uvA.y * rTransform.height);
                var posB = new Vector2(rTransform.x + uvB.x * rTransform.width,
                    rTransform.y + uvB.y * rTransform.height);

                // Add the vertices to the mesh
                aVertexHelper.AddVert(posA, color32, uvA);
                aVertexHelper.AddVert(posB, color32, uvB);

                // The first pass only adds the starting pair. Afterwards vertIndex is 2(i − 1):
                // for i = 1 the triangles are (0, 1, 3) and (3, 2, 0), closing the quad between
                // the first two radius lines.
                if (i > 0)
                {
                    aVertexHelper.AddTriangle(vertIndex, vertIndex + 1, vertIndex + 3);
                    aVertexHelper.AddTriangle(vertIndex + 3, vertIndex + 2, vertIndex);
                }
            }
        }
    }
}
