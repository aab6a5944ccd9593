/*
 * Character item data with item id constants for particular characters and the m_lookToLeft flag;
 * Type is not overridden, so it reports Unknown.
 */
using UnityEngine;

[System.Serializable]
public class CharacterItem : BaseItem
{
    public const int CHARACTER_LYNN = 381;
    public const int CHARACTER_SAWYER_EVERETT = 489;
    public const int CHARACTER_HANNAH_LUCAS = 486;
    public const int CHARACTER_JAPANESE_DOG = 3727;
    public const int CHARACTER_SIEVA = 485;
    public const int CHARACTER_FROST = 2720;

    public bool m_lookToLeft;
}
