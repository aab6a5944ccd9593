/*
 * A script step that clicks a city on the map, looking it up by item id through the city screen
 * manager first and then through the city map container.
 */
using System.Collections;
using UnityEngine;

public class ClickCityStep : Drameren.AutoTests.AbstractScriptStep
{
    private int m_CityItemId;

    public ClickCityStep(int cityItemId)
    {
        m_CityItemId = cityItemId;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        // Translates the item id into the city logic id that the map container uses.
        var cityScreenLogic = CityScreenManager.Instance.GetCity(m_CityItemId);
        ITestScriptEntity city = GameManager.Instance.m_cityMapContainer.GetCity(cityScreenLogic.CityLogic.Id);

        // Only the map-side city is checked here.
        if (city != null)
        {
            IsSucceeded = city.CallEvent(ComponentId.Own, UIEventId.OnClick);
        }
        else
        {
            IsSucceeded = false;
            // The message reports the item id, not the logic id.
            FailMessage = string.Format("Cant find city with id = {0}", m_CityItemId);
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickCityStep, cityId = {0}]", m_CityItemId);
    }
}
