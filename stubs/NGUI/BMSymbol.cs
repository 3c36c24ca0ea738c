// Stand-in for NGUI's BMSymbol: a character sequence of a bitmap font shown as a sprite.
using UnityEngine;

[System.Serializable]
public class BMSymbol
{
	public string sequence;
	public string spriteName;
	public int offsetX;
	public int offsetY;
	public int width;
	public int height;
	public int advance;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	public int length
	{
		get { return string.IsNullOrEmpty(sequence) ? 0 : sequence.Length; }
	}
}
