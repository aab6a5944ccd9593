using System;
using System.Collections.Generic;
using UnityEngine;

// Baseline JPEG (JFIF, 4:4:4, the standard Huffman tables) of a texture.
public class JPGEncoder
{
	static readonly int[] ZigZag = { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
	static readonly byte[] LumQ = { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
	static readonly byte[] ChrQ = { 17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
	static readonly byte[] DcLumBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
	static readonly byte[] DcChrBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
	static readonly byte[] DcVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
	static readonly byte[] AcLumBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
	static readonly byte[] AcLumVals = {
		0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
		0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
		0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
		0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
		0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
		0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
		0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };
	static readonly byte[] AcChrBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
	static readonly byte[] AcChrVals = {
		0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
		0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
		0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
		0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
		0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
		0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
		0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

	// Cos[x, u] = C(u) / 2 * cos((2x + 1) u pi / 16): one pass of the 8x8 DCT.
	static readonly float[,] Cos = MakeCos();

	private Texture2D m_Texture;
	private float m_Quality;
	private List<byte> m_Bytes = new List<byte>();
	private int m_BitBuffer;
	private int m_BitCount;

	public JPGEncoder(Texture2D texture, float quality)
	{
		m_Texture = texture;
		m_Quality = quality;
	}

	public byte[] GetBytes()
	{
		return m_Bytes.ToArray();
	}

	public void doEncoding()
	{
		m_Bytes.Clear();
		m_BitBuffer = m_BitCount = 0;
		int quality = Math.Clamp((int)m_Quality, 1, 100);
		int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
		int[][] quant = { Scale(LumQ, scale), Scale(ChrQ, scale) };
		BitString[][] dc = { Codes(DcLumBits, DcVals), Codes(DcChrBits, DcVals) };
		BitString[][] ac = { Codes(AcLumBits, AcLumVals), Codes(AcChrBits, AcChrVals) };
		int w = m_Texture.width, h = m_Texture.height;

		Word(0xFFD8);
		Word(0xFFE0); Word(16); Add(0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0);
		for (int t = 0; t < 2; t++)
		{
			Word(0xFFDB); Word(67); Add((byte)t);
			for (int k = 0; k < 64; k++) Add((byte)quant[t][ZigZag[k]]);
		}
		Word(0xFFC0); Word(17); Add(8); Word(h); Word(w); Add(3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1);
		Table(0x00, DcLumBits, DcVals); Table(0x10, AcLumBits, AcLumVals); Table(0x01, DcChrBits, DcVals); Table(0x11, AcChrBits, AcChrVals);
		Word(0xFFDA); Word(12); Add(3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0);

		Color[] pixels = m_Texture.GetPixels();
		int[] lastDc = new int[3];
		float[] block = new float[64];
		for (int by = 0; by < h; by += 8)
		{
			for (int bx = 0; bx < w; bx += 8)
			{
				for (int c = 0; c < 3; c++)
				{
					for (int i = 0; i < 64; i++)
					{
						// Texture rows go bottom up, JPEG rows top down; edge blocks repeat the last row/column.
						Color p = pixels[(h - 1 - Math.Min(by + i / 8, h - 1)) * w + Math.Min(bx + i % 8, w - 1)];
						float r = p.r * 255f, g = p.g * 255f, b = p.b * 255f;
						block[i] = c == 0 ? 0.299f * r + 0.587f * g + 0.114f * b - 128f
							: c == 1 ? -0.16874f * r - 0.33126f * g + 0.5f * b
							: 0.5f * r - 0.41869f * g - 0.08131f * b;
					}
					int t = c == 0 ? 0 : 1;
					lastDc[c] = EncodeBlock(block, quant[t], lastDc[c], dc[t], ac[t]);
				}
			}
		}
		if (m_BitCount > 0)
		{
			Bits(new BitString { len = 8 - m_BitCount, val = (1 << (8 - m_BitCount)) - 1 });
		}
		Word(0xFFD9);
	}

	private int EncodeBlock(float[] block, int[] quant, int lastDc, BitString[] dc, BitString[] ac)
	{
		float[] rows = new float[64];
		int[] z = new int[64];
		for (int y = 0; y < 8; y++)
			for (int u = 0; u < 8; u++)
			{
				float s = 0f;
				for (int x = 0; x < 8; x++) s += Cos[x, u] * block[y * 8 + x];
				rows[y * 8 + u] = s;
			}
		for (int k = 0; k < 64; k++)
		{
			int n = ZigZag[k], u = n % 8, v = n / 8;
			float s = 0f;
			for (int y = 0; y < 8; y++) s += Cos[y, v] * rows[y * 8 + u];
			z[k] = (int)Math.Round(s / quant[n]);
		}

		int diff = z[0] - lastDc;
		Bits(dc[Size(diff)]);
		Bits(Value(diff));
		int run = 0;
		for (int k = 1; k < 64; k++)
		{
			if (z[k] == 0)
			{
				run++;
				continue;
			}
			for (; run > 15; run -= 16) Bits(ac[0xF0]);
			Bits(ac[(run << 4) | Size(z[k])]);
			Bits(Value(z[k]));
			run = 0;
		}
		if (run > 0) Bits(ac[0x00]);
		return z[0];
	}

	private static int Size(int v)
	{
		int s = 0;
		for (v = Math.Abs(v); v > 0; v >>= 1) s++;
		return s;
	}

	private static BitString Value(int v)
	{
		int s = Size(v);
		return new BitString { len = s, val = v >= 0 ? v : v + (1 << s) - 1 };
	}

	private static int[] Scale(byte[] table, int scale)
	{
		int[] result = new int[64];
		for (int i = 0; i < 64; i++) result[i] = Math.Clamp((table[i] * scale + 50) / 100, 1, 255);
		return result;
	}

	private static BitString[] Codes(byte[] bits, byte[] values)
	{
		BitString[] result = new BitString[256];
		int code = 0, k = 0;
		for (int len = 1; len <= 16; len++, code <<= 1)
			for (int i = 0; i < bits[len - 1]; i++) result[values[k++]] = new BitString { len = len, val = code++ };
		return result;
	}

	private static float[,] MakeCos()
	{
		float[,] result = new float[8, 8];
		for (int x = 0; x < 8; x++)
			for (int u = 0; u < 8; u++)
				result[x, u] = (u == 0 ? 0.70710678f : 1f) / 2f * (float)Math.Cos((2 * x + 1) * u * Math.PI / 16);
		return result;
	}

	private void Table(byte tableClass, byte[] bits, byte[] values)
	{
		Word(0xFFC4); Word(19 + values.Length); Add(tableClass); Add(bits); Add(values);
	}

	private void Bits(BitString bits)
	{
		for (int i = bits.len - 1; i >= 0; i--)
		{
			m_BitBuffer = m_BitBuffer << 1 | (bits.val >> i & 1);
			if (++m_BitCount == 8)
			{
				Add((byte)m_BitBuffer);
				if (m_BitBuffer == 0xFF) Add(0);
				m_BitBuffer = m_BitCount = 0;
			}
		}
	}

	private void Word(int value)
	{
		Add((byte)(value >> 8), (byte)value);
	}

	private void Add(params byte[] values)
	{
		m_Bytes.AddRange(values);
	}
}
