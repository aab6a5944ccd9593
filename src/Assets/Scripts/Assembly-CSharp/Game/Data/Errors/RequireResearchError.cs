/// <summary>
/// Requires an opened research. The message names it, falling back to the numeric id, and the
/// handler uses ResearchItemId to focus the research window.
/// </summary>
public class RequireResearchError : GameError
{
	public int ResearchItemId {get; private set;}

	public RequireResearchError(BaseItem item, int researchItemId) : base(GameErrorCode.RequireResearch, item)
	{
		ResearchItemId = researchItemId;
	}

	protected override string GetCustomMessage()
	{
		var researchItem = PrefabData<ItemManager>.Instance.GetItem(ResearchItemId);
		var researchName = researchItem != null ? LocMan.GetStr(researchItem.m_itemNameKey) : ResearchItemId.ToString();
		return LocMan.GetStrFormat("error_research_not_opened", researchName);
	}
}
