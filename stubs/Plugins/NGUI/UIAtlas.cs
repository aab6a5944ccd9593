// Stand-in for NGUI (not rebuilt): a texture atlas: its material and its named sprites.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public enum Coordinates { Pixels, TexCoords }

	[System.Serializable]
	public class Sprite
	{
		public string name = "";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
		public float paddingLeft, paddingRight, paddingTop, paddingBottom;
	}

	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();
	[SerializeField] Coordinates mCoordinates = Coordinates.Pixels;
	[SerializeField] float mPixelSize = 1f;
	[SerializeField] bool mPremultipliedAlpha;

	public Material spriteMaterial { get { return material; } }
	public List<Sprite> spriteList { get { return sprites; } }
	public Coordinates coordinates { get { return mCoordinates; } }
	public float pixelSize { get { return mPixelSize; } }
	public bool premultipliedAlpha { get { return mPremultipliedAlpha; } }
	public Texture texture { get { return material != null ? material.mainTexture : null; } }

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in sprites) if (s.name == name) return s;
		return null;
	}
}
