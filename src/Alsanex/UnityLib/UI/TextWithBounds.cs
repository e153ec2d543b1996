/*
 * Extends the UI Text component to record the rectangle enclosing its visible glyph quads, in the
 * mesh's local space, every time its mesh is rebuilt. OnPopulateMesh lets the base class generate
 * the vertices, then reads them back four at a time and grows a min/max box around them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class TextWithBounds : Text
    {
        public Rect Bounds { get; private set; }
        
        protected override void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            base.OnPopulateMesh(aVertexHelper);

            var first = true;
            var maxBounds = Vector2.zero;
            var minBounds = Vector2.zero;

            var tl = new UIVertex();
            var tr = new UIVertex();
            var bl = new UIVertex();
            var br = new UIVertex();

            int vertexCount = aVertexHelper.currentVertCount;
            
            for (var i = 0; i < vertexCount; i += 4)
            {
                aVertexHelper.PopulateUIVertex(ref tl, i);
                aVertexHelper.PopulateUIVertex(ref tr, i + 1);
                aVertexHelper.PopulateUIVertex(ref bl, i + 2);
                aVertexHelper.PopulateUIVertex(ref br, i + 3);
            
                // Skips a quad when the absolute x difference times the y difference between its
                // first and third vertex is at most Mathf.Epsilon, so area-less quads do not
                // stretch the box.
                if (Mathf.Abs(tl.position.x - bl.position.x) * (tl.position.y - bl.position.y) <= Mathf.Epsilon)
                    continue;

                if (first)
                {
                    first = false;
                    // Seeds the box from the first kept quad, so the origin is not included unless
                    // a glyph touches it.
                    minBounds = maxBounds = tl.position;
                }

                minBounds = Vector2.Min(minBounds, tl.position);
                minBounds = Vector2.Min(minBounds, tr.position);
                minBounds = Vector2.Min(minBounds, bl.position);
                minBounds = Vector2.Min(minBounds, br.position);
                maxBounds = Vector2.Max(maxBounds, tl.position);
                maxBounds = Vector2.Max(maxBounds, tr.position);
                maxBounds = Vector2.Max(maxBounds, bl.position);
                maxBounds = Vector2.Max(maxBounds, br.position);
            }

            // If no quad was kept, min and max stay zero, and Bounds is an empty rect at the
            // origin.
            Bounds = new Rect(minBounds.x, minBounds.y, maxBounds.x - minBounds.x, maxBounds.y - minBounds.y);
        }
    }
}
