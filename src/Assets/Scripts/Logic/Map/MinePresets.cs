using UnityEngine;

/// <summary>Build presets (sprites per upgrade level) of mines (GameData/MinePresets).</summary>
public class MinePresets : ScriptableObject
{
    public MineBuildPreset[] m_mineBuildPresets = new MineBuildPreset[0];

    public static MinePresets LoadPresets()
    {
        return DynamicContentProvider.Load("GameData/MinePresets") as MinePresets ?? CreateInstance<MinePresets>();
    }
}
