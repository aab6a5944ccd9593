/*
 * A quest task that counts finished quarters of one item id. Matching quarters are gathered from
 * every city when the task is constructed. Activation subscribes to their building-finished events
 * and credits quarters that are already working or upgrading, and completion unsubscribes.
 * ShowGuide points the player to cities where a closed or building quarter can be built.
 */
using System.Collections.Generic;
using System.Linq;

public class BuildQuarterByItemTaskItem : QuestTaskItem
{
    public int m_TargetQuarterItemId;
}
public class BuildQuarterByItemTask : QuestTask 
{
    private int m_TargetQuarterItemId;  
    private List<BaseQuarterLogic> m_Quarters = new List<BaseQuarterLogic>();
    public BuildQuarterByItemTask(BuildQuarterByItemTaskItem item) : base(item)
    {
        m_TargetQuarterItemId = item.m_TargetQuarterItemId;
        foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities)
        {
            // Only quarters that exist at construction are tracked; quarters added to a city later
            // never count.
            m_Quarters.AddRange(city.Quarters.Where(q => q.m_item.m_itemId == m_TargetQuarterItemId));
        }
    }
    protected override void OnActivated()
    {
        foreach (BaseQuarterLogic quarter in m_Quarters)
        {
            quarter.OnFinishBuilding += OnQuarterBuildingCompleted;
        }
        int count = m_Quarters.Count(q => (q.State == QuarterState.Working || q.State == QuarterState.Upgrading));
        // Credits quarters that are already built; for example, two working and one still building
        // start progress at 2, and the third adds 1 when it finishes.
        IncreaseValue(count);
    }
    protected override void OnCompleted()
    {
        foreach (BaseQuarterLogic quarter in m_Quarters)
        {
            quarter.OnFinishBuilding -= OnQuarterBuildingCompleted;
        }
    }
    
    private void OnQuarterBuildingCompleted(BaseQuarterLogic quarter)
    {
        IncreaseValue();
    }

    public override void ShowGuide()
    {
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		GameManager.Instance.HideCityScreen();
        IEnumerable<BaseQuarterLogic> matches = m_Quarters.Where(q => q.State == QuarterState.Closed || q.State == QuarterState.Building);
        List<CityScreenLogic> cities = new List<CityScreenLogic>();
        foreach (BaseQuarterLogic q in matches)
        {
            // Each city is guided only once, and only if it reports that the target quarter can be
            // built there.
            if (cities.Contains(q.CityScreenLogic) == false && q.CityScreenLogic.CheckQuarterForBuild(q.m_item.m_itemId))
                cities.Add(q.CityScreenLogic);
        }
        foreach (CityScreenLogic city in cities)
        {
            CityLogic cityLogic = city.CityLogic;
            if (cityLogic != null)
            {
                CityMapSprite map = cityLogic.GetComponent<CityMapSprite>();
                if (map != null)
                {
                    map.ShowGuideBuildQuarter(m_TargetQuarterItemId);
					GameManager.Instance.m_MapCamera.StartFocusing(map.transform.position);
                }
            }
        }
    }
}
