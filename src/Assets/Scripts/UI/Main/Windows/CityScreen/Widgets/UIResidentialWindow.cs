/*
 * Window for a single residential quarter, opened with a ResidentialQuarterLogic as its context.
 * Opening stores the quarter, subscribes to its upgrade start and to three buttons, fills the name
 * and level labels, and shows or hides the upgrade section while rescaling the root. OnClosed
 * removes the same four handlers. The start button checks for a usable route and then swaps the
 * city screen for the extended window on the same quarter. The upgrade button runs its checks
 * before opening the upgrade window. Test scripts drive the buttons through CallEvent, and guide
 * code can point at the upgrade button.
 */
using LorvoRiaUtils.Enumerations;
using Drameren;
using System.Linq;
using UnityEngine;

/// <summary>
/// UI элемент для работы со спальным районом
/// </summary>
public class UIResidentialWindow : UIBaseWindow, ITestScriptEntity 
{
	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private UILabel m_WindowLabel;

	[SerializeField]
	private UILabel m_LevelLabel;

	[SerializeField]
	private UIBaseButton m_UpgradeButton;

	[SerializeField]
	private UIBaseButton m_StartButton;

	[SerializeField]
	private GameObject m_UpgradeSection;

	[SerializeField]
	private Transform m_RootWidget;

	[SerializeField]
	private float m_BaseSectionHeight;

	[SerializeField]
	private float m_UpgradeSectionHeight;

	/// <summary>
	/// Квартал, с которым работаем
	/// </summary>
	public ResidentialQuarterLogic ResidentialQuarter { get; private set; }

	/// <summary>
	/// Вызывается при открытии окна
	/// </summary>
	protected override void OnOpened(object context)
	{
		// The context must be a ResidentialQuarterLogic, because ResidentialQuarter is
		// dereferenced right after this line.
		ResidentialQuarter = context as ResidentialQuarterLogic;
		if (ResidentialQuarter.State != QuarterState.Working)
			Close();

		// Each subscription here has a matching removal in OnClosed. Any handler added here needs
		// one there too.
		ResidentialQuarter.OnStartUpgrading += OnStartUpgrading;
		m_UpgradeButton.OnButtonClick += OnUpgradeButton;
		m_StartButton.OnButtonClick += OnStartButtonClick;
		m_CloseButton.OnButtonClick += OnCloseButtonPressed;
		
		m_LevelLabel.text = LocMan.GetStrFormat("basic_level", ResidentialQuarter.m_item.m_itemLevel);
		m_WindowLabel.text = LocMan.GetStr(ResidentialQuarter.m_item.m_itemNameKey);
		
		if (ResidentialQuarter.HasUpgrade)
		{
			m_UpgradeSection.SetActive(true);
			// The y scale is the sum of the two heights, for example 300 + 120 gives 420. The
			// two-argument Vector3 constructor sets z to 0.
			m_RootWidget.localScale = new Vector3(m_RootWidget.localScale.x, m_BaseSectionHeight + m_UpgradeSectionHeight);
		}
		else
		{
			m_UpgradeSection.SetActive(false);
			m_RootWidget.localScale = new Vector3(m_RootWidget.localScale.x, m_BaseSectionHeight);
		}
	}

	protected override void PlaySoundOnOpen()
	{
		SoundManager.Instance.PlaySound("sfx_016");
	}
	
	/// <summary>
	/// Вызывается при закрытии окна
	/// </summary>
	protected override void OnClosed()
	{
		// Removes the same handlers OnOpened added, so reopening the window does not attach them
		// twice.
		ResidentialQuarter.OnStartUpgrading -= OnStartUpgrading;
		m_UpgradeButton.OnButtonClick -= OnUpgradeButton;
		m_StartButton.OnButtonClick -= OnStartButtonClick;
		m_CloseButton.OnButtonClick -= OnCloseButtonPressed;
	}

	/// <summary>
	/// Вызывается когда начинается улучшение квартала
	/// </summary>
	private void OnStartUpgrading()
	{
		// Closes the window when the quarter reports that an upgrade has started.
		Close();
	}
	
	private void OnCloseButtonPressed(UIBaseControl obj)
	{
		Close();
	}
	
	/// <summary>
	/// Вызывается при выборе кнопки "Начать"
	/// </summary>
	private void OnStartButtonClick(UIBaseControl obj)
	{
		// A route counts only if both of its ends are CityLogic nodes and both are available. One
		// such route is enough to proceed.
		var hasAvailableRoutes = ResidentialQuarter.CityScreenLogic.CityLogic.Routes.Any(r => r.HeadNode is CityLogic && r.TailNode is CityLogic
			&& r.HeadNode.IsAvailable && r.TailNode.IsAvailable);

		if (!hasAvailableRoutes)
		{
			UiUtility.ShowMessageLocalized("no_available_routes");
			return;
		}

		// This window closes first, then the city screen hides, and then the extended window opens
		// with the same quarter as its context.
		Close();
		GameManager.Instance.HideCityScreen();
		WindowsManager.Instance.OpenWindow("UIResidentialWindowEx", ResidentialQuarter, true, false);
	}
	
	/// <summary>
	/// Вызывается при выборе кнопки "Улучшить"
	/// </summary>
	private void OnUpgradeButton(UIBaseControl button)
	{
		// The pointer is hidden before any check, so it goes away even when the upgrade is
		// refused.
		GUIManager.Instance.m_Pointer.HidePointer(this);

		// The checks run in this order: maximum level, active contract, then administration level.
		// Only the first two show a message from this method.
		if (!ResidentialQuarter.HasUpgrade)
		{
			UiUtility.ShowMessageLocalized("max_level_reached");
			return;
		}

		if (ResidentialQuarter.ActiveContract != null)
		{
			UiUtility.ShowMessageLocalized("cannot_upgrade_quarter_contract_started");
			return;
		}

		if (!Tools.CheckAdministrationLevelForQuarterUpgrade(ResidentialQuarter))
			return;

		WindowsManager.Instance.OpenWindow("UIQuarterUpgradeWindow", ResidentialQuarter, false, false);
	}
	
	private void ShowContractGuide(HighlightContractInWindowData highlightData)
	{
		if (highlightData == null)
		{
			ActionQueue.CancelActionQueue();
			return;
		}

		if (highlightData.m_CityIds.Count > 0 && !highlightData.m_CityIds.Contains(ResidentialQuarter.CityScreenLogic.CityItemId))
		{
			ActionQueue.CancelActionQueue();
			return;
		}

		var contractIds = new System.Collections.Generic.List<int>();
		
		if (highlightData.m_ContractItemIds.Count > 0)
		{
			foreach (var id in highlightData.m_ContractItemIds)
			{
				if (ResidentialQuarter.m_item.m_contracts.Contains(id))
					contractIds.Add(id);
			}
		}
		else
		{
			contractIds.AddRange(ResidentialQuarter.m_item.m_contracts);
		}
		
		if (contractIds.Count == 0)
		{
			ActionQueue.CancelActionQueue();
			return;
		}
		
		var guide = m_StartButton.GetComponent<BaseGuide>();
		guide.ShowGuide();
	}

	public void ShowUpgradeGuidePointerIDs(int[] IDs)
	{
		// The pointer appears only if this window's quarter ID is in the list. Otherwise the
		// queued action is cancelled.
		if (IDs.Contains(ResidentialQuarter.ID))
		{
			ShowUpgradeGuidePointer();
		}
		else
		{
			ActionQueue.CancelActionQueue();
		}
	}

	public void ShowUpgradeGuidePointer()
	{
		// Points at the upgrade button with zero offset, using the camera on this window's camera
		// object.
		GUIManager.Instance.m_Pointer.ShowPointer(m_UpgradeButton.transform, Vector3.zero, m_WindowCamera.GetComponent<Camera>(), this, 5f);
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		// Maps the two known component ids to their buttons and sends the event's string value to
		// each as a Unity message. It returns false for any other id, so the caller knows the
		// event was not handled.
		switch (componentIdentifier)
		{
		case ComponentId.ButtonExecuteContract:
			m_StartButton.SendMessage(eventIdentifier.GetStringValue());
			return true;

		case ComponentId.ButtonUpgrade:
			m_UpgradeButton.SendMessage(eventIdentifier.GetStringValue());
			return true;

		default:
			return false;
		}
	}
}
