// Stand-in for 2D Toolkit (tk2dTextMesh, a Unity plug-in): not tk2d's code; written for this project so it runs without Unity.
// The fonts are missing, so text is measured as a fixed-width font: every character is 0.5 units wide and a line 0.5 units high;
// wordWrapWidth counts characters.
using System.Collections.Generic;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public const float CHAR_SIZE = 0.5f;

	public string text = "";
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public int wordWrapWidth;		// 0: no wrapping
	public float lineSpacing;
	public Color color = Color.white;

	// The Renderer on this GameObject (added if missing); SortingOrder is kept on it. Its bounds are GetBounds in world space.
	public Renderer renderer { get { return tk2dRenderer.of(gameObject); } }

	public int SortingOrder
	{
		get { return renderer.sortingOrder; }
		set { renderer.sortingOrder = value; }
	}

	private void Awake() { tk2dRenderer.of(gameObject); }

	// The lines as shown: split at new lines and wrapped at wordWrapWidth.
	public List<string> GetLines(string pText)
	{
		var lines = new List<string>();
		if (string.IsNullOrEmpty(pText)) return lines;
		foreach (string raw in pText.Replace("\r", "").Split('\n'))
		{
			if (wordWrapWidth <= 0) { lines.Add(raw); continue; }
			string line = "";
			foreach (string word in raw.Split(' '))
			{
				string w = word;
				if (line.Length > 0 && line.Length + 1 + w.Length > wordWrapWidth) { lines.Add(line); line = ""; }
				else if (line.Length > 0) line += " ";
				while (line.Length == 0 && w.Length > wordWrapWidth) { lines.Add(w.Substring(0, wordWrapWidth)); w = w.Substring(wordWrapWidth); }
				line += w;
			}
			lines.Add(line);
		}
		return lines;
	}

	// The local box the string would take with this mesh's anchor, wrap and spacing.
	public Bounds GetEstimatedMeshBoundsForString(string pText)
	{
		List<string> lines = GetLines(pText);
		int longest = 0;
		foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
		float w = longest * CHAR_SIZE, h = lines.Count * (1f + lineSpacing) * CHAR_SIZE;
		int col = (int)anchor % 3, row = (int)anchor / 3;	// Left/Center/Right, Upper/Middle/Lower
		return new Bounds(new Vector3((1 - col) * w * 0.5f, (row - 1) * h * 0.5f, 0f), new Vector3(Mathf.Abs(w), Mathf.Abs(h), 0f));
	}

	// In local space; renderer.bounds gives it in world space.
	public Bounds GetBounds() { return GetEstimatedMeshBoundsForString(text); }
}
