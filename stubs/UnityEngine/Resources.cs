// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): not Unity's code; written for this project so it runs without Unity.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	// Loads from <binary folder>/Resources/<path>.<any extension>. Art is missing, so a Sprite is a blank one world unit
	// square, an AudioClip a silent 1 s clip, and a GameObject is null unless its file is there.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string file = find(path), name = Path.GetFileName(path);
			if (type == typeof(Sprite))
			{
				Sprite s = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
				s.name = name;
				return s;
			}
			if (type == typeof(AudioClip)) return AudioClip.Create(path, 44100, 1, 44100, false);
			if (file == null) return null;
			if (type == typeof(GameObject))
			{
				GameObject prefab = new GameObject(name);
				GameObject._all.Remove(prefab); // an asset, not an object in the scene
				return prefab;
			}
			if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file), name);
			return null;
		}
		public static void UnloadAsset(Object assetToUnload) { }

		private static string find(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(full)) return full;
			return Directory.GetFiles(dir, name + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		internal TextAsset(byte[] bytes, string name) { _bytes = bytes; this.name = name; }

		// UTF-8, a byte order mark left out.
		public string text { get { using (StreamReader r = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public override string ToString() { return text; }
	}
}
