// Stand-in for NGUI (not rebuilt): a widget showing text; keeps text, font, colour and effect.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mLineWidth;
	[SerializeField] Effect mEffectStyle;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public UIFont font { get { return mFont; } set { mFont = value; } }
	public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }

	// Printed size in units of the font size (the transform's scale): a glyph counts half a unit wide,
	// lines wrap at lineWidth pixels.
	public override Vector2 relativeSize
	{
		get
		{
			float maxW = mLineWidth > 0 ? mLineWidth / Mathf.Max(1f, cachedTransform.localScale.x) : float.MaxValue;
			float w = 0f;
			int lines = 0;
			foreach (string line in mText.Split('\n'))
			{
				float lw = line.Length * 0.5f;
				lines += Mathf.Max(1, Mathf.CeilToInt(lw / maxW));
				w = Mathf.Max(w, Mathf.Min(lw, maxW));
			}
			return new Vector2(w, lines);
		}
	}
}
