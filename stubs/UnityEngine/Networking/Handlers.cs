// Stands in for Unity's download and upload handlers (UnityWebRequest module, UnityEngine.Networking).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        byte[] bytes;
        public byte[] data => GetData();
        public string text => GetText();
        public bool isDone { get; private set; }
        public string error { get; internal set; }

        protected virtual byte[] GetData() => bytes;
        protected virtual string GetText() { byte[] d = GetData(); return d == null ? "" : Encoding.UTF8.GetString(d); }
        // Takes the whole body (off the main thread); returns an error message when the data cannot be processed.
        internal string Complete(byte[] body) { bytes = body; string e = Process(body); isDone = true; return e; }
        internal virtual string Process(byte[] body) => null;
        /// <summary>
        /// Frees nothing here; Unity's Dispose releases the handler's native buffers.
        /// </summary>
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored and the texture is built the same either way; in Unity it
        /// decides whether the pixels stay readable from script after loading.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        internal override string Process(byte[] body) => ImageConversion.ImageSize(body) == null ? "Failed to decode texture" : null;
        // Made on first use, on the caller's (main) thread; null when the data is not an image.
        public Texture2D texture
        {
            get
            {
                if (tex == null && data != null && ImageConversion.ImageSize(data) != null) { tex = new Texture2D(2, 2); tex.LoadImage(data); }
                return tex;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override string Process(byte[] body)
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, body);
                return null;
            }
            catch (Exception e) { return e.Message; }
        }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
        protected override string GetText() => throw new NotSupportedException("String access is not supported");
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
