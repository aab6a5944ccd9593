using System;

/// <summary>
/// Mini shop offered when an item is lacking; shown by the given character.
/// </summary>
[Serializable]
public class MinishopItem : BaseItem
{
    public int m_CharacterItemId;

    public int GetCharacterItemId()
    {
        return m_CharacterItemId != 0 ? m_CharacterItemId : CharacterItem.CHARACTER_LYNN;
    }
}
