// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture and their enums): textures hold
// their pixels on the CPU (bottom row first, as Unity); nothing is drawn into them, so a rendered texture stays
// blank at its size. Texture2D decodes and encodes images through StbImageSharp / StbImageWriteSharp.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each texture's pixels as a Color32 array, bottom row first. ReadPixels fills it from
    /// the active render texture, LoadImage fills it by decoding and flipping image rows, and the
    /// encoders flip it back to top-down bytes. Temporary render textures come from a static pool,
    /// matched by size, depth, format and antialiasing.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, Default = 7, DefaultHDR = 9 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        // null until something writes pixels: a blank texture.
        internal Color32[] _Pixels;

        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        internal Color32[] Pixels
        {
            get
            {
                if (_Pixels == null || _Pixels.Length != width * height) _Pixels = new Color32[Math.Max(0, width * height)];
                return _Pixels;
            }
        }

        // Copies this texture's pixels into aDestination when the sizes match; otherwise aDestination is left blank.
        internal void CopyPixelsTo(Texture aDestination)
        {
            if (aDestination.width != width || aDestination.height != height || _Pixels == null || _Pixels.Length != width * height)
            {
                aDestination._Pixels = null;
                return;
            }
            aDestination._Pixels = (Color32[])_Pixels.Clone();
        }
    }

    public class Texture2D : Texture
    {
        private int _Width, _Height;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _Width = width;
            _Height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }
        public override int width { get { return _Width; } set { throw new Exception("Not allowed to set width on a Texture2D"); } }
        public override int height { get { return _Height; } set { throw new Exception("Not allowed to set height on a Texture2D"); } }

        /// <summary>
        /// Empty here: pixels are written straight into the CPU array, so there is nothing to
        /// upload, as Unity does.
        /// </summary>
        public void Apply() { }

        // Reads a block of RenderTexture.active (or of the screen when none is active) into this texture at
        // (destX, destY). Nothing is drawn anywhere, so what is read is what was copied into the source, or blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture theActive = RenderTexture.active;
            int theSourceWidth = theActive != null ? theActive.width : Screen.width;
            int theSourceHeight = theActive != null ? theActive.height : Screen.height;
            Color32[] theSource = theActive != null ? theActive._Pixels : null;
            if (theSource != null && theSource.Length != theSourceWidth * theSourceHeight) theSource = null;
            Color32[] theTarget = Pixels;
            int theX0 = (int)source.x, theY0 = (int)source.y, theWidth = (int)source.width, theHeight = (int)source.height;
            for (int r = 0; r < theHeight; r++)
            {
                int theSourceY = theY0 + r, theTargetY = destY + r;
                if (theTargetY < 0 || theTargetY >= height) continue;
                for (int c = 0; c < theWidth; c++)
                {
                    int theSourceX = theX0 + c, theTargetX = destX + c;
                    if (theTargetX < 0 || theTargetX >= width) continue;
                    bool theInside = theSourceX >= 0 && theSourceY >= 0 && theSourceX < theSourceWidth && theSourceY < theSourceHeight;
                    theTarget[theTargetY * width + theTargetX] = theInside && theSource != null
                        ? theSource[theSourceY * theSourceWidth + theSourceX] : default(Color32);
                }
            }
        }

        // Decodes PNG / JPG data and takes its size; false (texture unchanged) on data that is not an image.
        public bool LoadImage(byte[] data)
        {
            ImageResult theImage;
            try
            {
                theImage = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (theImage == null) return false;
            _Width = theImage.Width;
            _Height = theImage.Height;
            // Three source channels give RGB24 and any other count gives RGBA32, whereas Unity
            // loads JPG as RGB24 and PNG as ARGB32.
            format = theImage.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            var thePixels = new Color32[_Width * _Height];
            for (int y = 0; y < _Height; y++)
            {
                int theRow = (_Height - 1 - y) * _Width * 4;
                for (int x = 0; x < _Width; x++)
                {
                    int i = theRow + x * 4;
                    thePixels[y * _Width + x] = new Color32(theImage.Data[i], theImage.Data[i + 1], theImage.Data[i + 2], theImage.Data[i + 3]);
                }
            }
            _Pixels = thePixels;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            bool theHasAlpha = format != TextureFormat.RGB24 && format != TextureFormat.RGB565;
            using (var theStream = new MemoryStream())
            {
                new ImageWriter().WritePng(TopDownBytes(theHasAlpha), width, height,
                    theHasAlpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, theStream);
                return theStream.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality)
        {
            using (var theStream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopDownBytes(false), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, theStream, quality);
                return theStream.ToArray();
            }
        }

        private byte[] TopDownBytes(bool aAlpha)
        {
            int theChannels = aAlpha ? 4 : 3;
            var theBytes = new byte[width * height * theChannels];
            Color32[] thePixels = Pixels;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 p = thePixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * theChannels;
                    theBytes[i] = p.r;
                    theBytes[i + 1] = p.g;
                    theBytes[i + 2] = p.b;
                    if (aAlpha) theBytes[i + 3] = p.a;
                }
            }
            return theBytes;
        }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> _Pool = new List<RenderTexture>();
        private bool _Created;
        private bool _InPool;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        /// <summary>
        /// Allocates nothing and always succeeds, where Unity can fail to create the texture on the
        /// GPU.
        /// </summary>
        public bool Create() { _Created = true; return true; }
        public bool IsCreated() { return _Created; }
        public void Release() { _Created = false; _Pixels = null; }
        public void DiscardContents() { _Pixels = null; }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default, 1);
        }

        /// <summary>
        /// readWrite is ignored here and plays no part in matching a pooled texture, unlike Unity.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format,
            RenderTextureReadWrite readWrite, int antiAliasing)
        {
            RenderTexture theTexture = _Pool.Find(t => t != null && t.width == width && t.height == height && t.depth == depthBuffer
                && t.format == format && t.antiAliasing == antiAliasing);
            if (theTexture != null)
            {
                _Pool.Remove(theTexture);
            }
            else
            {
                theTexture = new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing };
            }
            theTexture._InPool = false;
            theTexture.Create();
            return theTexture;
        }

        internal static void Reset()
        {
            active = null;
            _Pool.Clear();
        }

        /// <summary>
        /// Unlike Unity, which frees pooled temporaries left unused for a few frames, a released
        /// texture stays in the pool until Reset.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null || temp._InPool) return;
            temp._InPool = true;
            _Pool.Add(temp);
        }
    }
}
