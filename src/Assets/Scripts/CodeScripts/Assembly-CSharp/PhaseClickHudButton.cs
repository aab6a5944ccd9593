/*
 * Tutorial click step that points at one of five bottom HUD buttons, chosen by ButtonType, through
 * the interface camera. Button and focus sizes come from the constructor and default to 0.05.
 * SupressClickAction turns off the base click action.
 */
using UnityEngine;



public class PhaseClickHudButton : PhaseClick
{
    public enum ButtonType
    {
        Researches,
        Map,
        Craft,
        Depot,
        Shop
    }

    public PhaseClickHudButton(ButtonType button, float buttonSize = 0.05F, float focusSize = 0.05F, bool supressClickAction = false)
    {
        Button = button;
        ButtonSize = buttonSize;
        FocusSize = focusSize;
        SupressClickAction = supressClickAction;
    }

    public ButtonType Button { get; private set; }
    public bool SupressClickAction { get; private set; }
    public float ButtonSize { get; private set; }
    public float FocusSize { get; private set; }

    protected override GameObject FindTarget()
    {
        switch(Button)
        {
            case ButtonType.Researches:
                return GUIManager.Instance.BottomHudPanel.LeftPanel.m_ResearchButton.gameObject;
            case ButtonType.Map:
                return GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton.gameObject;
            case ButtonType.Craft:
                return GUIManager.Instance.BottomHudPanel.LeftPanel.m_CraftButton.gameObject;
            case ButtonType.Depot:
                return GUIManager.Instance.BottomHudPanel.RightPanel.m_DepoButton.gameObject;
            case ButtonType.Shop:
                return GUIManager.Instance.BottomHudPanel.LeftPanel.m_ShopButton.gameObject;
        }
        // Reached only for a value outside the five enum members, such as an integer cast to
        // ButtonType; no target is found then.
        return null;
    }

    protected override Camera FindCamera()
    {
        return GUIManager.Instance.m_InterfaceCamera;
    }

    protected override float GetButtonSize()
    {
        return ButtonSize;
    }

    protected override float GetFocusSize()
    {
        return FocusSize;
    }

    /// <summary>
    /// With SupressClickAction set, the button is still targeted, but the base click behaviour is
    /// not run.
    /// </summary>
    protected override void ClickAction()
    {
        if(!SupressClickAction)
            base.ClickAction();
    }
}
