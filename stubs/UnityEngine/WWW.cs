// Stand-in for UnityEngine.WWW (the legacy web request): a local path or file:// URL is read from disk; there is no network,
// so any other URL ends with an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    [Obsolete("Use UnityWebRequest")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes;

        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) error = "Cannot connect to destination host";
            else if (!File.Exists(path)) error = $"Cannot open file {path}";
            else m_Bytes = File.ReadAllBytes(path);
        }

        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;
        public byte[] bytes => m_Bytes ?? Array.Empty<byte>();
        public string text => m_Bytes == null ? "" : Encoding.UTF8.GetString(m_Bytes);
        public override bool keepWaiting => false;
        public void Dispose() { }
    }
}
