using System;

/// <summary>At most m_Amount quarters of the type in a city.</summary>
[Serializable]
public class QuarterRestrictionProfile
{
    public QuarterItem.QuarterType m_QuarterType;
    public int m_Amount;
}
