using System;

[Serializable]
public class ResearchItem : BaseItem
{
    public ResearchType m_ResearchType = ResearchType.Regular;
}
