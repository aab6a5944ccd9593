/*
 * Window offering an air repair: the repair button closes it and opens the depot window on its air
 * section, and the close button just closes it.
 */
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public class UIAirRepairWindow : UIBaseWindow
{
    public UIBaseButton m_CloseButton;
    public UIBaseButton m_RepairButton;

    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);
        m_RepairButton.OnButtonClick += OnRepairButtonClick;
        m_CloseButton.OnButtonClick += delegate { Close(); };
    }

    private void OnRepairButtonClick(UIBaseControl obj)
    {
        Close();
        WindowsManager.Instance.OpenWindow("UIDepoWindow", new UIDepoWindow.Context(){m_DepoSection = DepoSection.Air}, true);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
    }
}
