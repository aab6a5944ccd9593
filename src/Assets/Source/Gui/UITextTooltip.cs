/*
 * Shows a localized text tooltip through the GUI manager's tooltip camera while the button reports
 * a tooltip, and hides it otherwise.
 */
using UnityEngine;

public class UITextTooltip : UIBaseButton
{
	public string m_LocalizationKey;

	protected override void OnTooltip(object obj)
	{
		base.OnTooltip(obj);
		// The tooltip argument is cast to bool: true shows the tooltip and false hides it; an
		// empty key means no tooltip either way.
		bool flag = (bool)obj;
		if (string.IsNullOrEmpty(this.m_LocalizationKey))
		{
			return;
		}
		if (flag)
		{
			if (GUIManager.Instance.TooltipCamera != null)
			{
				GUIManager.Instance.TooltipCamera.ShowTooltipWithText(LocMan.GetStr(this.m_LocalizationKey));
			}
		}
		else if (GUIManager.Instance.TooltipCamera != null)
		{
			GUIManager.Instance.TooltipCamera.HideTooltipWithText();
		}
	}
}
