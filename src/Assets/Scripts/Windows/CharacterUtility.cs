using UnityEngine;

public enum CharacterImageOrientation
{
	LookLeft,
	LookRight
}

// Puts a character's picture (full figure, half figure or dialog size) under an anchor of a window.
public static class CharacterUtility
{
	public static GameObject CreateCharacterFull(Transform anchor, int characterItemId)
	{
		return Create(anchor, characterItemId, TextureType._large, "Full");
	}

	public static GameObject CreateCharacterHalf(Transform anchor, int characterItemId)
	{
		return Create(anchor, characterItemId, TextureType._medium, "Half");
	}

	public static GameObject CreateCharacterDialog(Transform anchor, int characterItemId, CharacterImageOrientation orientation)
	{
		GameObject character = Create(anchor, characterItemId, TextureType._large, "Dialog");
		CharacterItem item = ItemManager.Instance.GetItem(characterItemId) as CharacterItem;
		bool looksLeft = item != null && item.m_lookToLeft;
		if (looksLeft != (orientation == CharacterImageOrientation.LookLeft))
		{
			character.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		return character;
	}

	private static GameObject Create(Transform anchor, int characterItemId, TextureType textureType, string kind)
	{
		GameObject character = new GameObject("Character" + kind + "_" + characterItemId);
		character.transform.parent = anchor;
		character.transform.localPosition = Vector3.zero;
		character.transform.localScale = Vector3.one;
		character.AddComponent<UITexture>();
		UIBaseImage image = character.AddComponent<UIBaseImage>();
		image.TextureType = textureType;
		image.TextureId = characterItemId;
		return character;
	}
}
