/*
 * A window describing a bonus quarter, opened with its BonusQuarterLogic as context. Opening
 * closes the window at once if the context is missing, of another type, or in the upgrading state.
 * Otherwise it hooks up the buttons and the logic's OnStartUpgrading event and fills the view, and
 * it refills the view whenever the window regains focus. The upgrade button opens the upgrade
 * window with the same logic, and once upgrading starts this window closes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIBonusQuarterWindow : UIBaseWindow
{
	public UIWindowCaption m_WindowCaption;

	public UIBaseButton m_ButtonClose;

	public UIBaseButton m_ButtonUpgrade;

	public UIBaseImage m_QuarterTexture;

	public UIBaseImage m_ResourceTexture;

	public UILabel m_LabelLevel;

	public UILabel m_LabelDescription;

	public UILabel m_LabelResourceFactor;

	public UILabel m_LabelTimeFactor;

	public UILabel m_LabelReputationFactor;

	public UILabel m_LabelUpgradeInfoCaption;

	public UILabel m_LabelUpgradeInfoDescription;

	public GameObject m_ReputationContainer;

	public GameObject m_ResourceContainer;

	public GameObject m_UpgradeContent;

	public float m_WindowBaseHeight = 620f;

	public float m_WindowUpgradeContentHeight = 434f;

	public Transform m_BaseWidget;

	/// <summary>
	/// Chooses the opening sound by the quarter's item id; PlaySoundOnOpen falls back to sfx_018
	/// for ids not listed.
	/// </summary>
	private Dictionary<int, string> m_QuarterToSound = new Dictionary<int, string>
	{
		{
			3090,
			"sfx_020"
		},
		{
			3098,
			"sfx_020"
		},
		{
			3089,
			"sfx_014"
		},
		{
			3097,
			"sfx_014"
		},
		{
			3093,
			"sfx_018"
		},
		{
			3099,
			"sfx_018"
		},
		{
			3092,
			"sfx_018"
		},
		{
			3100,
			"sfx_018"
		},
		{
			3091,
			"sfx_018"
		},
		{
			3101,
			"sfx_018"
		}
	};

	public BonusQuarterLogic QuarterLogic
	{
		get;
		private set;
	}

	protected override void OnOpened(object context)
	{
		// Each check closes the window before any handler is attached; removing the unattached
		// OnStartUpgrading handler in OnClosed is harmless.
		if (context == null)
		{
			this.Close();
			return;
		}
		this.QuarterLogic = (context as BonusQuarterLogic);
		if (this.QuarterLogic == null)
		{
			this.Close();
			return;
		}
		if (this.QuarterLogic.State == QuarterState.Upgrading)
		{
			this.Close();
			return;
		}
		this.m_ButtonClose.OnButtonClick += new Action<UIBaseControl>(this.OnButtonCloseClick);
		this.m_ButtonUpgrade.OnButtonClick += new Action<UIBaseControl>(this.OnButtonUpgradeClick);
		this.QuarterLogic.OnStartUpgrading += new Action(this.OnStartUpgrading);
		this.Refresh();
	}

	protected override void PlaySoundOnOpen()
	{
		// sfx_018 also plays when no logic is set.
		if (this.QuarterLogic != null && this.m_QuarterToSound.ContainsKey(this.QuarterLogic.m_item.m_itemId))
		{
			SoundManager.Instance.PlaySound(this.m_QuarterToSound[this.QuarterLogic.m_item.m_itemId]);
		}
		else
		{
			SoundManager.Instance.PlaySound("sfx_018");
		}
	}

	protected override void OnFocused()
	{
		base.OnFocused();
		this.Refresh();
	}

	private void Refresh()
	{
		this.m_WindowCaption.SetText(LocMan.GetStr(this.QuarterLogic.m_item.m_itemNameKey));
		// The level goes in as a format argument; the upgrade caption below shows the next level,
		// level + 1.
		this.m_LabelLevel.text = LocMan.GetStrFormat("basic_level", new object[]
		{
			this.QuarterLogic.m_item.m_itemLevel
		});
		this.m_LabelDescription.text = LocMan.GetStr(this.QuarterLogic.m_item.m_itemDescriptionKey);
		this.m_LabelUpgradeInfoCaption.text = LocMan.GetStrFormat("upgrading_label", new object[]
		{
			this.QuarterLogic.m_item.m_itemLevel + 1
		});
		this.m_LabelUpgradeInfoDescription.text = LocMan.GetStr("bonus_quarter_next_level_description");
		this.m_QuarterTexture.TextureId = this.QuarterLogic.m_item.m_itemId;
		this.m_ResourceTexture.TextureId = this.QuarterLogic.m_item.m_resourceItemId;
		// A nonzero reputation factor shows the reputation block in place of the resource block.
		if (this.QuarterLogic.m_item.m_ReputationFactor != 0f)
		{
			this.m_ReputationContainer.SetActive(true);
			this.m_ResourceContainer.SetActive(false);
			// Factors are fractions shown as signed percentages: 0.15 becomes "+15%", -0.1 becomes
			// "-10%" and 0 becomes "0%".
			this.m_LabelReputationFactor.text = string.Format("{0}%", Mathf.RoundToInt(this.QuarterLogic.m_item.m_ReputationFactor * 100f).ToString("+#;-#;0"));
		}
		else
		{
			this.m_ReputationContainer.SetActive(false);
			this.m_ResourceContainer.SetActive(true);
			// Only the first contract bonus is shown; if there is none, the resource block is
			// hidden too, which leaves both blocks hidden.
			ContractBonus contractBonus = Enumerable.FirstOrDefault<ContractBonus>(this.QuarterLogic.m_item.m_ContractBonuses);
			if (contractBonus != null)
			{
				this.m_LabelResourceFactor.text = string.Format("{0}%", Mathf.RoundToInt(contractBonus.m_RewardFactor * 100f).ToString("+#;-#;0"));
				this.m_LabelTimeFactor.text = string.Format("{0}%", Mathf.RoundToInt(contractBonus.m_DurationFactor * 100f).ToString("+#;-#;0"));
			}
			else
			{
				this.m_ResourceContainer.SetActive(false);
			}
		}
		// Upgrade info appears only for a working quarter that has a next upgrade level.
		bool flag = this.QuarterLogic.State == QuarterState.Working && this.QuarterLogic.m_itemNextUpgrade != null;
		this.m_UpgradeContent.SetActive(flag);
		if (flag)
		{
			Vector3 localScale = this.m_BaseWidget.localScale;
			// With the defaults, the base widget's y scale becomes 620 + 434 = 1054 with the
			// upgrade info and 620 without it.
			localScale.y = this.m_WindowBaseHeight + this.m_WindowUpgradeContentHeight;
			this.m_BaseWidget.localScale = localScale;
		}
		else
		{
			Vector3 localScale2 = this.m_BaseWidget.localScale;
			localScale2.y = this.m_WindowBaseHeight;
			this.m_BaseWidget.localScale = localScale2;
		}
	}

	private void OnButtonCloseClick(object data)
	{
		this.Close();
	}

	private void OnButtonUpgradeClick(object data)
	{
		this.StartUpgrade();
	}

	/// <summary>
	/// Closing here keeps the window from showing a quarter that has begun upgrading, the same
	/// state that OnOpened refuses.
	/// </summary>
	private void OnStartUpgrading()
	{
		this.Close();
	}

	protected override void OnClosed()
	{
		if (this.QuarterLogic != null)
		{
			this.QuarterLogic.OnStartUpgrading -= new Action(this.OnStartUpgrading);
		}
	}

	private void StartUpgrade()
	{
		WindowsManager.Instance.OpenWindow("UIBonusQuarterUpgradeWindow", this.QuarterLogic, false, false);
	}
}
