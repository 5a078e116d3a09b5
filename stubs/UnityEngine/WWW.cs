// Stand-in for the Unity engine (UnityEngine.WWW): not Unity's code; written for this project so it runs without Unity.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// file:// addresses and plain paths read the file at once; every other address fails with error "no network"
	// (no run may call an outside address). isDone is true from the start.
	public class WWW : IDisposable
	{
		public string text { get; private set; } = "";
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public bool isDone { get { return true; } }

		public WWW(string url)
		{
			string path = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(url.Substring(7));
			else if (url.Contains("://")) { error = "no network"; return; }
			if (!File.Exists(path)) { error = "Couldn't open file " + path; return; }
			bytes = File.ReadAllBytes(path);
			using (StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) text = r.ReadToEnd();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public void Dispose() { }
	}
}
