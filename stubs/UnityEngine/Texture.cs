// Stand-in for the Unity engine (not rebuilt): Texture, Texture2D (keeps its pixels and the image bytes it was given; reads the blank screen), RenderTexture (blank).
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width => m_Width;
		public int height => m_Height;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		byte[] m_ImageBytes;

		public Texture2D(int width, int height) { Resize(width, height); }

		void Resize(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color[w * h]; }

		public Color GetPixel(int x, int y) => m_Pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		public Color[] GetPixels() => (Color[])m_Pixels.Clone();
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
		public void Apply() { }

		// Copies the given rectangle of the screen into the texture at (destX, destY); the engine draws nothing,
		// so the screen it reads is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		// Keeps the bytes and takes the size from a PNG or JPEG header; an unknown format leaves the 8x8 mark Unity shows.
		public bool LoadImage(byte[] data)
		{
			m_ImageBytes = data;
			(int w, int h) = ImageSize(data);
			Resize(w > 0 ? w : 8, h > 0 ? h : 8);
			return w > 0;
		}

		static (int, int) ImageSize(byte[] d)
		{
			int Be(int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = v << 8 | d[i + k]; return v; }
			if (d == null || d.Length < 24) return (0, 0);
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') return (Be(16, 4), Be(20, 4));
			if (d[0] != 0xFF || d[1] != 0xD8) return (0, 0);
			for (int i = 2; i + 9 < d.Length && d[i] == 0xFF; i += 2 + Be(i + 2, 2))
				if (d[i + 1] >= 0xC0 && d[i + 1] <= 0xCF && d[i + 1] != 0xC4 && d[i + 1] != 0xC8 && d[i + 1] != 0xCC) return (Be(i + 7, 2), Be(i + 5, 2));
			return (0, 0);
		}
	}

	public class RenderTexture : Texture
	{
		public bool IsCreated() => true;
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
