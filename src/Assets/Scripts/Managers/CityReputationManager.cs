using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// <summary>Each city's reputation bonus resource (the server picks them for a period: RemainTime);
/// the reputation amounts themselves are kept by the cities (CityScreenLogic).</summary>
public class CityReputationManager : BaseManager, IStorable, ITickable
{
    private const float RETRY_DELAY = 30f;

    public static CityReputationManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<CityReputationManager>() : null; }
    }

    public event Action UpdateCompleted;

    private List<CityReputation> m_CityReputations = new List<CityReputation>();
    private bool m_WaitingForResponse;

    public float RemainTime
    { get; private set; }

    public CityReputation GetCityReputation(int cityItemId)
    {
        CityReputation cityReputation = m_CityReputations.FirstOrDefault(x => x.CityItemId == cityItemId);
        if (cityReputation == null)
        {
            cityReputation = new CityReputation(cityItemId, 0, 0);
            m_CityReputations.Add(cityReputation);
        }
        return cityReputation;
    }

    public void Tick(float deltaTime)
    {
        RemainTime -= deltaTime;
        if (RemainTime <= 0f && !m_WaitingForResponse && ServerCommandTransport.Instance != null)
        {
            m_WaitingForResponse = true;
            var command = new CityReputationCommand();
            command.Completed += OnCityReputationCommandCompleted;
            ServerCommandTransport.Instance.EnqueueCommand(command);
        }
    }

    private void OnCityReputationCommandCompleted(ServerCommand sender)
    {
        var command = (CityReputationCommand)sender;
        m_WaitingForResponse = false;
        if (!command.Succeeded)
        {
            RemainTime = RETRY_DELAY;
            return;
        }

        m_CityReputations = command.CityReputations;
        RemainTime = Mathf.Max(command.LeftTime, RETRY_DELAY);
        if (UpdateCompleted != null)
            UpdateCompleted();
    }

    public void Store(Dictionary<string, object> gameData)
    {
        var list = new List<object>();
        foreach (CityReputation cityReputation in m_CityReputations.Where(x => x.ResourceId != 0))
        {
            var data = new Dictionary<string, object>();
            cityReputation.Store(data);
            list.Add(data);
        }
        gameData["cities"] = list;
        gameData["update_ts"] = Tools.GetUnixTimeInSeconds() + (long)Mathf.Max(RemainTime, 0f);
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        m_CityReputations = new List<CityReputation>();
        foreach (var data in gameData.GetList("cities").OfType<Dictionary<string, object>>())
        {
            var cityReputation = new CityReputation();
            if (cityReputation.Restore(data))
                m_CityReputations.Add(cityReputation);
        }
        RemainTime = gameData.GetLong("update_ts", 0) - Tools.GetUnixTimeInSeconds();
        return true;
    }
}
