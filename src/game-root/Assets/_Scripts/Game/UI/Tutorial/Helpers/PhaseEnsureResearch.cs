using Drameren;

/// Makes sure the player can pay the start of a research.
public class PhaseEnsureResearch : PhaseEnsurePrice
{
    private int m_ResearchItemId;

    public PhaseEnsureResearch(int researchItemId)
    {
        m_ResearchItemId = researchItemId;
    }

    protected override Pay? GetPrice()
    {
        Research research = ResearchManager.Instance.FindResearch(m_ResearchItemId);
        return research != null && research.State == ResearchState.NotResearched ? research.GetStartResearchingPay() : (Pay?)null;
    }
}
