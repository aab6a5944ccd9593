using System;
using System.Collections.Generic;
using Drameren;
using UnityEngine;

// The top of the mine window: caption, the mine's resource and how much of it is left, its storage,
// and the upgrade and recover buttons.
public class UIMineWindowTopPanel : MonoBehaviour
{
	public enum SliderStyle
	{
		Blue,
		Gold
	}

	public UIBaseButton m_UpgradeButton;
	public UIBaseButton m_RecoverButton;
	public UIGridPlus m_StoragePanel;
	public UILabel m_CaptionLabel;
	public UIBaseImage m_ResourceImage;
	public UISpriteSlider m_Slider;
	public GameObject m_BlueSliderStyle;
	public GameObject m_GoldSliderStyle;

	public event Action<UIMineWindowTopPanel> UpgradeButtonClick;
	public event Action<UIMineWindowTopPanel> RecoverButtonClick;

	public int ResourceImageAnimationCount { get; private set; }

	private void Awake()
	{
		if (m_UpgradeButton != null)
		{
			m_UpgradeButton.OnButtonClick += sender => { if (UpgradeButtonClick != null) UpgradeButtonClick(this); };
		}
		if (m_RecoverButton != null)
		{
			m_RecoverButton.OnButtonClick += sender => { if (RecoverButtonClick != null) RecoverButtonClick(this); };
		}
	}

	public void SetCaptionText(string text)
	{
		if (m_CaptionLabel != null)
		{
			m_CaptionLabel.text = text;
		}
	}

	public void SetUpgradeButtonEnable(bool enable)
	{
		if (m_UpgradeButton != null)
		{
			m_UpgradeButton.Locked = !enable;
		}
	}

	public void SetRecoverButtonVisible(bool visible)
	{
		if (m_RecoverButton != null)
		{
			m_RecoverButton.gameObject.SetActive(visible);
		}
	}

	public void SetSliderValue(float value)
	{
		if (m_Slider != null)
		{
			m_Slider.Value = value;
		}
	}

	public void SetSliderStyle(SliderStyle style)
	{
		if (m_BlueSliderStyle != null)
		{
			m_BlueSliderStyle.SetActive(style == SliderStyle.Blue);
		}
		if (m_GoldSliderStyle != null)
		{
			m_GoldSliderStyle.SetActive(style == SliderStyle.Gold);
		}
	}

	public void SetResourceImageTextureId(int textureId)
	{
		if (m_ResourceImage != null)
		{
			m_ResourceImage.TextureId = textureId;
		}
	}

	// The resource picture's bounce is drawing only; the count tells that it was played.
	public void PlayResourceImageAnimation()
	{
		ResourceImageAnimationCount++;
	}

	public void SetStorageContent(List<ItemPrice> items)
	{
		if (m_StoragePanel == null)
		{
			return;
		}
		Tools.DestroyAllChildren(m_StoragePanel.transform);
		foreach (ItemPrice item in items)
		{
			Tools.CreateResourceItem(m_StoragePanel.gameObject).Init(item.m_ItemId, item.m_Amount, true);
		}
		m_StoragePanel.repositionNow = true;
	}
}
