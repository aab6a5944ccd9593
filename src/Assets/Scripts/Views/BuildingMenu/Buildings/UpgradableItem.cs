using System;
using UnityEngine;
using Drameren;

/// <summary>
/// Default (zero) value is WaitingForUpgrade, so an unset state reads as idle.
/// </summary>
public enum UpgradingState
{
    WaitingForUpgrade,
    Upgrading
}

/// Interface to an upgradeable entity of the game.
public interface IUpgradableItem : IRapidObject
{
    // Called when upgrade has been started.
    event Action<IUpgradableItem> UpgradingStarted;
    // Called when upgrade has been finished.
    event Action<IUpgradableItem> UpgradingFinished;

    BaseItem Item
    {
        get;
    }
    BaseItem UpgradeItem
    {
        get;
    }
    UpgradingState UpgradingState 
    { 
        get;
    }

    float UpgradingDuration { get; }

    float RemainingTime { get; }

    Pay StartUpgradingPrice { get; }

    bool CanStartUpgrading();
    bool CheckStartUpgrading( Action continueAction );
    void StartUpgrading();

    /// <summary>
    /// Rapid finish mirrors the start trio with its own price, query and continuation-taking check.
    /// </summary>
    Pay RapidFinishUpgradingPrice { get; }
    bool CanRapidFinishUpgrading();
    bool CheckRapidFinishUpgrading(Action continueAction);
    void RapidFinishUpgrading();
}
