using UnityEngine;

/// <summary>
/// Панелька подтверждения траты валюты.
/// Отдельный от UIAskWindow тип нужен для возможности отключить его в настройках игры.
/// </summary>
public class UIPurchaseConfirmWindow : UIActionWindow
{
    public UICheckbox m_DontShowCheckbox;

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);
        // The checkbox means "don't show", so it holds the inverse of PurchaseConfirmEnabled.
        // Ticking it turns confirmations off.
        m_DontShowCheckbox.isChecked = !GUIManager.Instance.PurchaseConfirmEnabled;
        m_DontShowCheckbox.onStateChange += OnDontShowCheckboxStateChanged;
    }

    private void OnDontShowCheckboxStateChanged(bool state)
    {
        GUIManager.Instance.PurchaseConfirmEnabled = !state;
    }
}
