// Stand-in for NGUI (not rebuilt): a widget showing a sprite of an atlas by name.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;
	protected Rect mOuterUV;
	protected Rect mInnerUV;
	public float highlight;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } }

	public void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp == null) return;
		Rect r = sp.outer;
		Texture tex = mainTexture;
		if (mAtlas.coordinates == UIAtlas.Coordinates.TexCoords && tex != null) r = NGUIMath.ConvertToPixels(r, tex.width, tex.height, true);
		cachedTransform.localScale = new Vector3(r.width, r.height, 1f);
	}
}
