// Stand-in for the Unity engine (UnityEngine.Graphics, UnityEngine.GL, UnityEngine.Rendering.GraphicsDeviceType):
// rendering is not rebuilt. A blit copies the source's pixels into a destination of the same size (else leaves it
// blank); materials run no shader; drawing calls draw nothing.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Vulkan = 21 }
}

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source != null && dest != null) source.CopyPixelsTo(dest);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }

        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { Blit(source, dest); }

        public static void DrawTexture(Rect screenRect, Texture texture) { }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
    }

    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void LoadOrtho() { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
