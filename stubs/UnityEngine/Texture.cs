// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int _width, _height;
		public int width { get { return _width; } }
		public int height { get { return _height; } }
	}

	// A real pixel buffer, row 0 at the bottom as in Unity; nothing is uploaded anywhere.
	public class Texture2D : Texture
	{
		private Color[] _pixels;

		public Texture2D(int width, int height)
		{
			_width = Math.Max(1, width);
			_height = Math.Max(1, height);
			_pixels = new Color[_width * _height];
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Color.white; // blank: opaque white
		}

		// Coordinates outside the texture are clamped to its edge (Unity's clamp wrap mode).
		private int index(int x, int y) { return Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1); }

		public Color GetPixel(int x, int y) { return _pixels[index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { _pixels[index(x, y)] = color; }
		public void Apply() { } // pixels are used straight from the buffer

		// Instantiate copies the pixels, so the copy and the original change independently.
		protected override Object cloneObject()
		{
			Texture2D t = (Texture2D)base.cloneObject();
			t._pixels = (Color[])_pixels.Clone();
			return t;
		}
	}
}
