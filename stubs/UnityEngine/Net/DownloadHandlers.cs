// Stand-in for the Unity engine (UnityEngine.Networking download and upload handlers): hold the bytes of a
// request; DownloadHandlerTexture decodes them into a Texture2D.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        byte[] _Data = new byte[0];

        public bool isDone { get; private set; }
        public byte[] data { get { return _Data; } }
        public string text { get { return Encoding.UTF8.GetString(_Data); } }

        internal void Receive(byte[] aData)
        {
            _Data = aData ?? new byte[0];
            isDone = true;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _Texture;
        bool _Decoded;

        // Decoded once from the received bytes; null until the request is done or when the bytes are no image.
        public Texture2D texture {
            get {
                if (!isDone) return null;
                if (!_Decoded) {
                    _Decoded = true;
                    var theTexture = new Texture2D(2, 2);
                    if (data.Length > 0 && theTexture.LoadImage(data)) _Texture = theTexture;
                }
                return _Texture;
            }
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] aData) { data = aData; }
    }
}
