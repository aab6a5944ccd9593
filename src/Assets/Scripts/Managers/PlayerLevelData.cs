using System;

/// A player level and the total experience that reaches it.
[Serializable]
public class PlayerLevelData
{
    public int m_level;
    public int m_experience;
}
