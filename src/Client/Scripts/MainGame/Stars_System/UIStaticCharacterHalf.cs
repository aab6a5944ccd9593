/*
 * Displays a character through one image, using the medium texture of the given character item id.
 */
using UnityEngine;

public class UIStaticCharacterHalf : UICharacter
{
	[SerializeField] private UIBaseImage m_MainImage;

	public UIBaseImage MainImage
	{
		get { return m_MainImage; }
	}

	public override void Display( int characterItemId )
	{
		MainImage.TextureType = TextureType._medium;
		MainImage.TextureId = characterItemId;
	}
}
