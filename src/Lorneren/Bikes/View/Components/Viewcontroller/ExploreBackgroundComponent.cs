/*
 * Draws a material on a flat quad each frame for this camera only, scaling and shifting it from
 * the camera's pitch, its distance from the origin, its aspect ratio and its facing. The quad is
 * built once in Start. The material is the assigned one, or else the one loaded from Resources.
 */
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ViewController
{
    [RequireComponent(typeof(Camera))]
    public class ExploreBackgroundComponent : MonoBehaviour
    {
        private Material _Material;

        private Mesh _Mesh;

        private Camera _Camera;

        public Material Material
        {
            get
            {
                return this._Material;
            }
            set
            {
                this._Material = value;
            }
        }

        private void Start()
        {
            this._Material = (this._Material ?? Resources.Load<Material>("ExploreBackground"));
            if (this._Material == null)
            {
                Debug.LogWarning("No explore view material set.");
            }
            this._Camera = base.GetComponent<Camera>();
            this._Mesh = this.CreateMesh();
        }

        private void OnPreCull()
        {
            if (this._Material == null)
            {
                return;
            }
            // Pitch becomes a signed fraction of 90 degrees: 30 gives 0.33 and 330 gives -0.33.
            // Distance 0 gives 1.25 and 7 or more gives 0.9, and aspect is clamped to 0.5..1.8.
            // Facing along z at pitch 0, distance 7 and aspect 1.8, the scale comes out at 1.0875
            // by 1.935.
            float descentFraction = Mathf.DeltaAngle(0f, this._Camera.transform.rotation.eulerAngles.x) / 90f;
            float theDistanceFraction = Mathf.SmoothStep(1.25f, 0.9f, Mathf.Clamp01(this._Camera.transform.position.magnitude / 7f));
            float theScreenFraction = Mathf.Min(1.8f, Mathf.Max(0.5f, this._Camera.aspect));
            Vector2 av = new Vector2(theDistanceFraction * (2f + descentFraction + 0.35f * (0.5f - this._Camera.transform.forward.x * this._Camera.transform.forward.x)) / theScreenFraction, theDistanceFraction * (2f + descentFraction + 0.15f * (1f - this._Camera.transform.forward.x * this._Camera.transform.forward.x)));
            // The offset grows sideways with forward z and vertically with pitch. The Vector2
            // values become 3D vectors with zero z.
            Matrix4x4 m = Matrix4x4.TRS(new Vector2(av.x * 0.04f * this._Camera.transform.forward.z, av.y * descentFraction * 0.25f), Quaternion.identity, av);
            // Passing the camera limits drawing to that camera.
            Graphics.DrawMesh(this._Mesh, m, this._Material, 0, this._Camera);
        }

        private Mesh CreateMesh()
        {
            Mesh theMesh = new Mesh();
            theMesh.vertices = new Vector3[]
            {
                new Vector3(-1f, -1f, 0f),
                new Vector3(-1f, 1f, 0f),
                new Vector3(1f, 1f, 0f),
                new Vector3(1f, -1f, 0f)
            };
            theMesh.triangles = new int[]
            {
                0,
                1,
                2,
                2,
                3,
                0
            };
            theMesh.uv = new Vector2[]
            {
                new Vector2(0f, 0f),
                new Vector2(0f, 1f),
                new Vector2(1f, 1f),
                new Vector2(1f, 0f)
            };
            // Zero normals are allocated first and then recalculated from the triangles.
            theMesh.normals = new Vector3[theMesh.vertices.Length];
            theMesh.RecalculateNormals();
            // Wide bounds keep culling from dropping the quad whatever transform it is drawn with.
            theMesh.bounds = new Bounds(Vector3.zero, 1000f * Vector3.one);
            return theMesh;
        }
    }
}
