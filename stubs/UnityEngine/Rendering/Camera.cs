// Stand-in for the Unity engine (UnityEngine.Camera): real view / projection maths from the transform, field of
// view and screen size; Render() draws nothing (a target texture stays blank) but sends the camera's scripts
// OnPreCull, OnPreRender and OnPostRender, as Unity does.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Computes a camera's view, projection and screen-to-world maths from its transform and
    /// settings; Render only sends the camera's enabled MonoBehaviours the three render messages.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        private float? _Aspect;

        /// <summary>
        /// Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this falls
        /// back to the first active and enabled camera found.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera theFirst = null;
                foreach (var theCamera in FindObjectsOfType<Camera>())
                {
                    if (!theCamera.isActiveAndEnabled) continue;
                    if (theCamera.tag == "MainCamera") return theCamera;
                    if (theFirst == null) theFirst = theCamera;
                }
                return theFirst;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get
            {
                float theWidth = targetTexture != null ? targetTexture.width : Screen.width;
                float theHeight = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * theWidth, rect.y * theHeight, rect.width * theWidth, rect.height * theHeight);
            }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        public float aspect
        {
            get { return _Aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { _Aspect = value; }
        }
        public void ResetAspect() { _Aspect = null; }

        // Camera space as OpenGL: the camera looks down -z.
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Matrix4x4 projectionMatrix
        {
            get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
        }

        // position: x, y in pixels, z the distance in front of the camera in world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect thePixels = pixelRect;
            float theX = (position.x - thePixels.x) / thePixels.width * 2f - 1f;
            float theY = (position.y - thePixels.y) / thePixels.height * 2f - 1f;
            float theHalfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * position.z;
            var theView = new Vector3(theX * theHalfHeight * aspect, theY * theHalfHeight, -position.z);
            return cameraToWorldMatrix.MultiplyPoint(theView);
        }

        public void Render()
        {
            SendRenderMessage("OnPreCull");
            SendRenderMessage("OnPreRender");
            SendRenderMessage("OnPostRender");
        }

        private void SendRenderMessage(string aMessage)
        {
            foreach (var theBehaviour in GetComponents<MonoBehaviour>())
                if (theBehaviour.isActiveAndEnabled) EnginePlayer.Send(theBehaviour, aMessage);
        }
    }
}
