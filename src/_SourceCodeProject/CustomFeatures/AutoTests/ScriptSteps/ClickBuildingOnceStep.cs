/*
 * A script step that finds a map building by item id and sends it a click on its BuildingShield
 * component, failing with a message when no building matches.
 */
using System.Collections;
using System.Linq;

public class ClickBuildingOnceStep : Drameren.AutoTests.AbstractScriptStep
{
    private int m_BuildingId;

    public ClickBuildingOnceStep(int buildingId)
    {
        m_BuildingId = buildingId;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        // Linear search over all buildings; the first one whose item id matches is used.
        var building = MapBuildingsManager.Instance.Buildings.FirstOrDefault(item => item.ItemData.m_itemId == m_BuildingId);
        if (building == null)
        {
            FailMessage = "Building is not found";
            IsSucceeded = false;
        }
        else
        {
            // The step's result is whatever CallEvent returns, with 0 as the context argument.
            IsSucceeded = building.CallEvent(ComponentId.BuildingShield, UIEventId.OnClick, 0);
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickBuildingOnceStep id = {0}]", m_BuildingId);
    }
}
