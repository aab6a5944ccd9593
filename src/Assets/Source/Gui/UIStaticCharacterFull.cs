/*
 * Displays a character as three images. All three take the item id as their texture id and differ
 * only in their large texture type (_large_0, _large_1 or _large_2). Display sets each image's
 * texture type before its id.
 */
using UnityEngine;

public class UIStaticCharacterFull : UICharacter
{
	[SerializeField]
	private UIBaseImage m_Image0;

	[SerializeField]
	private UIBaseImage m_Image1;

	[SerializeField]
	private UIBaseImage m_Image2;

	public UIBaseImage Image0
	{
		get
		{
			return this.m_Image0;
		}
	}

	public UIBaseImage Image1
	{
		get
		{
			return this.m_Image1;
		}
	}

	public UIBaseImage Image2
	{
		get
		{
			return this.m_Image2;
		}
	}

	public override void Display(int characterItemId)
	{
		this.Image0.TextureType = TextureType._large_0;
		this.Image1.TextureType = TextureType._large_1;
		this.Image2.TextureType = TextureType._large_2;
		this.Image0.TextureId = characterItemId;
		this.Image1.TextureId = characterItemId;
		this.Image2.TextureId = characterItemId;
	}
}
