/*
 * Tells the player that a quarter cannot be upgraded until the administration reaches the level
 * given in the context. The upgrade button closes the window, then registers a delayed action that
 * runs the upgrade guide for the administration quarter stored in the same context.
 */
using System;
using Drameren;
using UnityEngine;

using Log = Drameren.DebugUtils.Log;
using LogLevelWarning = Drameren.DebugUtils.LogLevelWarning;

public class UIBuildingZoneLevelWindow : UIBaseWindow
{
    public sealed class Context
    {
        public Int32                    m_requiredAdministrationLevel;
        public AdministrationQuarterLogic m_Administration;
    }

    [SerializeField] private UIBaseButton       m_closeButton;
    [SerializeField] private UIBaseButton       m_UpgradeButton;
    [SerializeField] private UILabel            m_restrictionMessageLabel;
    
    private int             m_reqieredLevel;
    
    private Context         m_Context;
    
    protected override void OnOpened(object contextObject)
    {
        m_Context                   = contextObject as Context;
        m_reqieredLevel             = m_Context.m_requiredAdministrationLevel;
       
        m_closeButton.OnButtonClick += OnCloseButtonClick;
        m_UpgradeButton.OnButtonClick        += OnUpgradeButtonClick;

        m_restrictionMessageLabel.text = LocMan.GetStrFormat("cannot_upgrade_quarter_need_administration_level", m_reqieredLevel);
    }

    /// <summary>
    /// The window closes first. The guide call is handed to DelayedActionController, and the lambda
    /// reads m_Context when it runs.
    /// </summary>
    private void OnUpgradeButtonClick(UIBaseControl obj)
    {
        Close();

        DelayedActionController.Instance.SetDelayedAction(() => Guide.UpgradeQuarter(m_Context.m_Administration));
    }
    protected override void OnClosed()
    {
        m_closeButton.OnButtonClick -= OnCloseButtonClick;
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }
}
