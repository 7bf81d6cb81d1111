// Stand-in for Unity's UnityEngine.Networking download and upload handlers: the bytes sent and received.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// The body arrives whole through Receive; Unity's handler also has progress, a content-length
    /// callback and chunked ReceiveData overrides, which are absent here.
    /// </summary>
    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
        public bool isDone { get; private set; }
        public string error { get; protected set; }

        // Takes the received body; returns an error text when it cannot be used.
        internal virtual string Receive(byte[] body)
        {
            data = body;
            isDone = true;
            return null;
        }

        public void Dispose() { data = null; }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool readable;

        public Texture2D texture { get; private set; }

        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }

        internal override string Receive(byte[] body)
        {
            base.Receive(body);
            var image = new Texture2D(2, 2);
            if (!image.LoadImage(body, !readable))
            {
                error = "Failed to decode the image";
                return error;
            }
            texture = image;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerTexture handler))
                throw new InvalidOperationException("The request has no DownloadHandlerTexture");
            return handler.texture;
        }
    }

    /// <summary>
    /// Unity's UploadHandler also has contentType and progress, which this one lacks.
    /// </summary>
    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public void Dispose() { data = null; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
