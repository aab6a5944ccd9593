// Stand-in for NGUI (not rebuilt): rectangle, bounds and spring helpers.
using System;
using UnityEngine;

public static class NGUIMath
{
	// Pixel rectangle (top-down y) of a rectangle in texture coordinates (bottom-up y).
	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		float x0 = rect.xMin * width, x1 = rect.xMax * width, y0 = (1f - rect.yMax) * height, y1 = (1f - rect.yMin) * height;
		if (round)
		{
			x0 = (float)Math.Round(x0); x1 = (float)Math.Round(x1); y0 = (float)Math.Round(y0); y1 = (float)Math.Round(y1);
		}
		return new Rect(x0, y0, x1 - x0, y1 - y0);
	}

	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		if (width == 0 || height == 0) return rect;
		return new Rect(rect.xMin / width, 1f - rect.yMax / height, rect.width / width, rect.height / height);
	}

	// Moves `from` towards `to` as a spring of the given strength does in deltaTime.
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return from + (to - from) * (1f - (float)Math.Exp(-strength * deltaTime));
	}

	// Slows the velocity down as a spring of the given strength does in deltaTime; returns the way covered.
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		float keep = (float)Math.Exp(-strength * deltaTime);
		Vector3 moved = velocity * ((1f - keep) / strength);
		velocity = velocity * keep;
		return moved;
	}

	// Bounds of the active widgets under `root` (itself included), in root's local space.
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		Vector3 min = Vector3.zero, max = Vector3.zero;
		bool any = false;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			Vector2 size = w.relativeSize;
			int p = (int)w.pivot;
			float x0 = -(p % 3) * 0.5f * size.x, y1 = (p / 3) * 0.5f * size.y;
			for (int c = 0; c < 4; c++)
			{
				Vector3 v = new Vector3(x0 + (c & 1) * size.x, y1 - (c >> 1) * size.y, 0f);
				for (Transform t = w.cachedTransform; t != root && t != null; t = t.parent)
				{
					Vector3 s = t.localScale;
					v = t.localRotation * new Vector3(v.x * s.x, v.y * s.y, v.z * s.z) + t.localPosition;
				}
				if (!any) { min = max = v; any = true; }
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
