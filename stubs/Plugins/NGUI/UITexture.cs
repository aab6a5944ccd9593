// Stand-in for NGUI (not rebuilt): a widget showing a whole texture or a part of it.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Rect uvRect { get { return mRect; } set { mRect = value; } }

	public void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) cachedTransform.localScale = new Vector3(tex.width * mRect.width, tex.height * mRect.height, 1f);
	}
}
