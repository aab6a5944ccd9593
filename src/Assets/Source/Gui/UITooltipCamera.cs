/*
 * Passes show and hide requests to the tooltip view. A show is ignored while a tooltip is already
 * showing, and a hide is ignored unless one is showing.
 */
using UnityEngine;

public class UITooltipCamera : MonoBehaviour
{
	public UITooltipView m_TooltipView;

	public void ShowTooltipWithText(string text)
	{
		if (this.m_TooltipView == null)
		{
			return;
		}
		if (this.m_TooltipView.State != TooltipState.Showing)
		{
			this.m_TooltipView.Show(text);
		}
	}

	public void HideTooltipWithText()
	{
		if (this.m_TooltipView.State == TooltipState.Showing)
		{
			this.m_TooltipView.Hide();
		}
	}
}
