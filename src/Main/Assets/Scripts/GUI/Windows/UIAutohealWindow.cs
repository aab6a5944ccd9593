/*
 * Shows the autoheal offer for one transport engine and lets the player install it, or turn it on
 * and off once installed. OnOpened sets the fixed texts and texture, calls Refrehs to choose which
 * buttons are visible, and hooks the four buttons. Every handler reads the engine from the
 * window's ContextData. Installing may pass through a purchase confirmation before reaching
 * InstallAutohealMode, which closes the window on success and retries after a recovered error.
 * Switching flips the engine's enabled flag and calls Refrehs again, and LocateWidget returns the
 * tagged buttons only while they are visible.
 */
using Drameren;
using ItemData;

public class UIAutohealWindow : UIBaseWindow
{
    /// <summary>
    /// Tags accepted by LocateWidget; the install tag resolves to whichever install button matches
    /// the current free mode.
    /// </summary>
    public const string WIDGET_INSTALL_BUTTON = "INSTALL_BUTTON";
    public const string WIDGET_SWITCH_BUTTON = "SWITCH_BUTTON";

    [UnityEngine.SerializeField]
    UIWindowCaption m_WindowCaption;

    [UnityEngine.SerializeField]
    UILabel m_MessageLabel;
    
    [UnityEngine.SerializeField]
    UIBaseButton m_CloseButton;
    
    [UnityEngine.SerializeField]
    UIBaseButton m_SwitchButton;
    
    [UnityEngine.SerializeField]
    UIPurchaseButton m_InstallButton;

    [UnityEngine.SerializeField]
    UIBaseButton m_InstallFreeButton;

    [UnityEngine.SerializeField]
    UITexturePlus m_MainTexture;

    public UIWindowCaption WindowCaption
    {
        get { return m_WindowCaption; }
    }

    public UILabel MessageLabel
    {
        get { return m_MessageLabel; }
    }

    public UIBaseButton CloseButton
    {
        get { return m_CloseButton; }
    }

    public UIBaseButton SwitchButton
    {
        get { return m_SwitchButton; }
    }

    public UIPurchaseButton InstallButton
    {
        get { return m_InstallButton; }
    }

    public UIBaseButton InstallFreeButton
    {
        get { return m_InstallFreeButton; }
    }

    public UITexturePlus MainTexture
    {
        get { return m_MainTexture; }
    }

    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);

        var contextData = contextObject as ContextData;

        WindowCaption.text = LocMan.GetStr("repairer_win_header");
        MessageLabel.text = LocMan.GetStr("repairer_win_text");
        MainTexture.TextureName = "Textures/Dynamic/healer_color_256";
        // When autoheal is already installed, Refrehs replaces the message set above with the
        // activate or deactivate text.
        Refrehs();

        CloseButton.OnButtonClick += CloseButton_ClickEvent;
        InstallButton.OnButtonClick += InstallButton_ClickEvent;
        // The paid and free buttons share one handler, so the install call is the same whichever
        // one is pressed.
        InstallFreeButton.OnButtonClick += InstallButton_ClickEvent;
        SwitchButton.OnButtonClick += SwitchButton_ClickEvent;
    }

    void CloseButton_ClickEvent(UIBaseControl sender)
    {
        Close();
    }

    void InstallButton_ClickEvent(UIBaseControl sender)
    {
        var engine = (WindowContext as ContextData).m_Engine;

        var guiManager = GUIManager.Instance;
        // The confirmation dialog appears only when confirmation is enabled and not locked;
        // otherwise the install runs at once. The engine is read before the dialog, so the
        // callback installs on the engine that was shown when the button was pressed.
        if (!guiManager.PurchaseConfirmLocked && guiManager.PurchaseConfirmEnabled)
        {
            UiUtility.ShowPurchaseConfirmWindow(
                ()=>
                {
                    InstallAutohealMode(engine);
                });
        }
        else
        {
            InstallAutohealMode(engine);
        }
    }

    void SwitchButton_ClickEvent(UIBaseControl sender)
    {
        var engine = (WindowContext as ContextData).m_Engine;
        SwitchAutohealState(engine);
    }

    void SwitchAutohealState(TransportEngine engine)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        // Passes the negation of the current state, so each press toggles it. On failure the error
        // is handed to GameErrorHandler and the buttons stay as they were.
        bool result = TransportManager.Instance.HealController.SetAutohealEnabled(engine, !engine.AutohealEnabled, error);

        if (result)
        {
            Refrehs();
        }
        else
        {
            GameErrorHandler.Handle(error.Value);
        }
    }

    void InstallAutohealMode(TransportEngine engine)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        bool result = TransportManager.Instance.HealController.InstallEngineAutoheal(engine, error);

        if (result)
        {
            Close();
        }
        else
        {
            // A broken engine gets its own localized message and no retry; the null check keeps a
            // failure that carries no error from reaching Code.
            if (error.Value != null && error.Value.Code == GameErrorCode.EngineIsBroken)
            {
                string message = LocMan.GetStr("transinfo_win_repairer_broken_transport");
                
                UiUtility.ShowMessage(message);
            }
            else
            {
                // For any other error, a Recovered result calls InstallAutohealMode again for the
                // same engine, so one click can lead to several attempts until the handler stops
                // reporting recovery.
                GameErrorHandler.Handle(error.Value, (handleResult) =>
                {
                    if (handleResult == GameErrorHandleResult.Recovered)
                    {
                        InstallAutohealMode(engine);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Chooses between two layouts. With autoheal installed, only the switch button shows, and its
    /// text offers the opposite of the current state. Without it, one install button shows, paid or
    /// free according to the controller's free mode.
    /// </summary>
    void Refrehs()
    {
        var engine = (WindowContext as ContextData).m_Engine;
        if (engine.AutohealInstalled)
        {

            InstallButton.gameObject.SetActiveAndUpdateWidgets(false);
            InstallFreeButton.gameObject.SetActiveAndUpdateWidgets(false);
            SwitchButton.gameObject.SetActiveAndUpdateWidgets(true);

            if (engine.AutohealEnabled)
            {
                MessageLabel.text = LocMan.GetStr("repairer_win_text_disactivate");
                SwitchButton.Caption = LocMan.GetStr("repairer_win_disactivate_btn");
            }
            else
            {
                MessageLabel.text = LocMan.GetStr("repairer_win_text_activate");
                SwitchButton.Caption = LocMan.GetStr("repairer_win_activate_btn");
            }

            // Includes inactive children, so every resizer under the switch button refits after
            // the caption changes length.
            var resizers = SwitchButton.GetComponentsInChildren<UIResizer>(true);
            foreach (var resizer in resizers)
            {
                resizer.UpdateSize();
            }
        }
        else
        {
            var freeMode = TransportManager.Instance.HealController.InstallHealerFreeModeEnabled;

            // Hide or Show buttons regards to  healer mode
            InstallButton.gameObject.SetActiveAndUpdateWidgets(!freeMode);
            InstallFreeButton.gameObject.SetActiveAndUpdateWidgets(freeMode);
            SwitchButton.gameObject.SetActiveAndUpdateWidgets(false);

            MessageLabel.text = LocMan.GetStr("repairer_win_text");
            // The price is set on the paid button even in free mode, when that button is hidden.
            InstallButton.Display(engine.GetEnableAutohealPrice());

            InstallButton.Caption = LocMan.GetStr("repairer_win_hire_for_btn");
            InstallFreeButton.Caption = LocMan.GetStr("free_btn");
        }
    }

    /// <summary>
    /// Returns a tagged button only while it is active; otherwise, and for unknown tags, it falls
    /// back to the base lookup. In free mode the install tag can only resolve to the free button.
    /// </summary>
    public override UnityEngine.GameObject LocateWidget(string tag)
    {
        if (tag == WIDGET_INSTALL_BUTTON)
        {
            var freeMode = TransportManager.Instance.HealController.InstallHealerFreeModeEnabled;
            if (freeMode)
            {
                if (InstallFreeButton.gameObject.activeSelf)
                {
                    return InstallFreeButton.gameObject;
                }
            }
            else
            {
                if (InstallButton.gameObject.activeSelf)
                {
                    return InstallButton.gameObject;
                }
            }
        }
        else if (tag == WIDGET_SWITCH_BUTTON)
        {
            if (SwitchButton.gameObject.activeSelf)
            {
                return SwitchButton.gameObject;
            }
        }
        return base.LocateWidget(tag);
    }

    public class ContextData : WindowContext
    {
        public TransportEngine m_Engine;

        /// <summary>
        /// The handlers read m_Engine without a null check of their own, so they depend on a
        /// context that has an engine set.
        /// </summary>
        public override bool IsValid()
        {
            return m_Engine != null;
        }
    }
}
