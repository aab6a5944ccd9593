using System;
using UnityEngine;

// A contract in a contract list: its name, what it costs and gives (or its time while it runs), why it
// cannot start yet, and the button that starts, speeds up or collects it.
public class UIContractPanelItem : MonoBehaviour, IDefaultButtonContainer
{
	public UILabel m_NameLabel;
	public UIContractBaseInfo m_BaseInfo;
	public UIContractWorkingInfo m_WorkingInfo;
	public GameObject m_DisabledPanel;
	public UILabel m_DisabledLabel;
	public UIPanelButton startButton;

	[NonSerialized]
	public bool m_AlternativePanel;

	public event Action<UIContractPanelItem> OnContractButtonClick;

	public Contract Contract { get; private set; }

	public UIContractPanelItemData Data { get; private set; }

	public UIBaseButton DefaultButton { get { return startButton; } }

	private void Awake()
	{
		if (startButton != null)
		{
			startButton.OnButtonClick += OnStartButtonClick;
		}
	}

	private void OnStartButtonClick(UIBaseControl sender)
	{
		if (OnContractButtonClick != null && Contract != null && (Data == null || Data.IsStartButtonEnabled))
		{
			OnContractButtonClick(this);
		}
	}

	public void Init(UIContractPanelItemData data, MapObjectStorage additionalStorage = null, bool showPlayerResources = true)
	{
		Clean();
		Data = data;
		Contract = data.Contract;
		Contract.OnComplete += OnContractComplete;
		Refresh();
	}

	public void Clean()
	{
		if (Contract != null)
		{
			Contract.OnComplete -= OnContractComplete;
		}
	}

	private void OnContractComplete(Contract contract)
	{
		Refresh();
	}

	private void Refresh()
	{
		bool idle = Contract.State == ContractState.Idle || Contract.State == ContractState.Closed;
		if (m_NameLabel != null)
		{
			m_NameLabel.text = LocMan.GetStr(Contract.ItemData.m_itemNameKey);
		}
		if (m_BaseInfo != null)
		{
			m_BaseInfo.gameObject.SetActive(idle);
			if (idle)
			{
				m_BaseInfo.Init(Contract);
			}
		}
		if (m_WorkingInfo != null)
		{
			m_WorkingInfo.gameObject.SetActive(!idle);
			if (!idle)
			{
				m_WorkingInfo.Init(Contract);
			}
		}
		if (m_DisabledPanel != null)
		{
			m_DisabledPanel.SetActive(Data.IsDisabled);
		}
		if (m_DisabledLabel != null)
		{
			m_DisabledLabel.text = Data.DisabledText ?? string.Empty;
		}
		if (startButton != null)
		{
			string key = !idle ? (Contract.State == ContractState.Working ? "speedup_button_simple" : "collect_button")
				: Data.Upgrade ? "start_upgrade" : Data.Build ? "start_build" : Data.Show ? "show_btn" : "start_contract_label";
			startButton.Init(new PanelButtonConfig(idle ? PanelButtonConfig.BackgroundColor.Green : PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr(key)));
		}
	}
}
