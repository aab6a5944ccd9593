using System;

[Serializable]
public sealed class MineProfile : MapObjectProfile
{
    public int m_GroupId;
    public int m_BaseItemId; // first MineItem of the upgrade chain
    public string m_PresetName;
}
