/*
 * Base for a location's win rule. Location drives it through Reset, Activate, Tick and Deactivate,
 * and Active gates both Tick and the activation hooks. Subclasses supply the player value,
 * completion test, result, persistence and info. They can override hooks for ticks, resets,
 * activation changes, level changes and the final contract-reward adjustment.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class LocationVictoryCondition
{
    private LocationLevelParameters m_LevelParameters = null;

    public LocationVictoryCondition()
    {
        Active = false;
    }

    public bool Active
    { get; private set; }

    public LocationLevelParameters LevelParameters
    {
        get { return m_LevelParameters; }
        set
        {
            // The hook fires only when a different reference is assigned. Reassigning the same
            // parameters does nothing.
            if (m_LevelParameters != value)
            {
                m_LevelParameters = value;
                OnLevelParametersChanged(m_LevelParameters);
            }
        }
    }

    public void Reset()
    {
        // Resetting is ignored while active, so callers reset before Activate.
        if (!Active)
        {
            OnReset();
        }
    }

    public void Activate()
    {
        if (!Active)
        {
            Active = true;
            OnActivated();
        }
    }

    public void Deactivate()
    {
        if (Active)
        {
            Active = false;
            OnDeactivated();
        }
    }

    public void Tick(float deltaTime)
    {
        if (Active)
        {
            OnTick(deltaTime);
        }
    }

    public abstract int PlayerValue
    { get; }

    public abstract bool CheckCompletion();

    public abstract LocationVictoryCompletionResult GetCompletionResult();

    public abstract Dictionary<string, object> Store();
    public abstract bool Restore(Dictionary<string, object> data);

    public abstract LocationVictoryConditionInfo GetInfo();

    protected virtual void OnTick(float deltaTime)
    {
    }

    protected virtual void OnReset()
    {

    }

    protected virtual void OnActivated()
    {

    }

    protected virtual void OnDeactivated()
    {

    }

    protected virtual void OnLevelParametersChanged(LocationLevelParameters levelParameters)
    {

    }

    public virtual void FinaleUpdateAmount(Drameren.Pay completedContractsReward)
    {

    }
}
