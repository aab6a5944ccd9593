/*
 * Defines reusable tutorial steps as TutorialPhase subclasses: each one does its work or starts
 * waiting in OnStarted, and ends by calling Complete with true or false. The waiting phases pair
 * an event subscription (tutorial button click, contract completion or the ShowWindow global
 * event) with a timeout coroutine, so whichever fires first ends the phase. Their OnCompleted
 * removes the subscription and tears down the timer. Timers run on a throwaway GameObject that
 * carries the empty CoroutineHost component, so each phase can stop and destroy its own; the
 * message and plain-wait phases use TutorialManager.Instance instead. The instant phases change
 * UI, camera, cooldown or statistics state and complete within the same call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#region help classes

/// <summary>
/// Shows the tutorial button and completes with true either when it is clicked or when the autoskip
/// delay runs out, whichever comes first.
/// </summary>
public class PhaseWaitForClick : TutorialPhase
{
	public const float DEFAULT_AUTOSKIP_DELAY = 5.0f;
	public const float LARGE_AUTOSKIP_DELAY = 30.0f;

	#region private fields

	private const float FOCUS_SIZE = 10.0f;

	/// <summary>
	/// Empty MonoBehaviour that is attached to a temporary GameObject so that a phase, which is not
	/// a component, can run coroutines; being internal lets the other waiting phases reuse it as
	/// PhaseWaitForClick.CoroutineHost.
	/// </summary>
	internal class CoroutineHost : MonoBehaviour { }

	private MonoBehaviour m_CoroutineHost;

	private float m_AutoskipDelay;

	#endregion

	#region constructor

	public PhaseWaitForClick(float autoskipDelay = DEFAULT_AUTOSKIP_DELAY)
	{
		m_AutoskipDelay = autoskipDelay;
	}

	#endregion

	#region overrides

	protected override void OnStarted()
	{
		GUIManager.Instance.TutorialButton.Show(null, GUIManager.Instance.m_InterfaceCamera, FOCUS_SIZE);
		// OnCompleted removes this same handler, so a click after the phase has ended no longer
		// reaches Complete.
		GUIManager.Instance.TutorialButton.ButtonClicked += OnTutorialButtonClicked;

		// создаем объект для обработки Coroutine
		m_CoroutineHost = new GameObject("PhaseWaitForClick_COROUTINE_HOST").AddComponent<CoroutineHost>();
		// Starts the autoskip timer: with the default of 5 seconds, a button that is never clicked
		// still completes the phase with true 5 seconds after start.
		m_CoroutineHost.StartCoroutine(CompleteCoroutine(m_AutoskipDelay));
	}

	protected override void OnCompleted()
	{
		GUIManager.Instance.TutorialButton.Hide();
		GUIManager.Instance.TutorialButton.ButtonClicked -= OnTutorialButtonClicked;

		// Disable/stop coroutine
		if (m_CoroutineHost != null)
		{
			// Destroy in Unity takes effect at the end of the frame, so the coroutines are stopped
			// first to keep a pending timeout from calling Complete after a click has ended the
			// phase; clearing the field makes a repeated OnCompleted skip this block.
			m_CoroutineHost.StopAllCoroutines();
			UnityEngine.Object.Destroy(m_CoroutineHost.gameObject);
			m_CoroutineHost = null;
		}
	}

	#endregion

	#region private methods

	private void OnTutorialButtonClicked(object userdata)
	{
		Complete(true);
	}

	private IEnumerator CompleteCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		Complete(true);
	}

	#endregion
}

/// <summary>
/// Waits until none of the contracts returned by GetContracts is still WaitingForComplete and then
/// completes with true; if that has not happened after 10 seconds it completes with false. An empty
/// list completes with true at once.
/// </summary>
public abstract class PhaseWaitForContractsCompletition : TutorialPhase
{
	private const float DEFAULT_DISCARD_DELAY = 10.0f;

	#region private fields

	private List<Contract> m_TrackingContracts;

	private MonoBehaviour m_CoroutineHost;

	#endregion

	protected override void OnStarted()
	{
		// The list is captured once at start, so contracts that appear later are never tracked.
		m_TrackingContracts = GetContracts();

		if(m_TrackingContracts.Count > 0)
		{
			foreach (Contract contract in m_TrackingContracts)
			{
				contract.OnComplete += ContractCompletedEventHandler;
			}

			// создаем объект для обработки Coroutine
			m_CoroutineHost = new GameObject("PhaseWaitForContractsCompletition_COROUTINE_HOST").AddComponent<PhaseWaitForClick.CoroutineHost>();
			m_CoroutineHost.StartCoroutine(DiscardCoroutine(DEFAULT_DISCARD_DELAY));
		}
		else
		{
			Complete(true);
		}
	}

	protected override void OnCompleted()
	{
		// Relies on the list captured in OnStarted, so OnStarted must have run first; on the
		// empty-list path there is nothing to detach and no host was created.
		foreach (Contract contract in m_TrackingContracts)
		{
			contract.OnComplete -= ContractCompletedEventHandler;
		}

		// Disable/stop coroutine
		if (m_CoroutineHost != null)
		{
			m_CoroutineHost.StopAllCoroutines();
			UnityEngine.Object.Destroy(m_CoroutineHost.gameObject);
			m_CoroutineHost = null;
		}
	}

	private IEnumerator DiscardCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		Complete(false);
	}

	private void ContractCompletedEventHandler(Contract contract)
	{
		// Checks the whole tracked set, not only the contract that fired: with three tracked
		// contracts the first two completions pass through, and only the last one, once none is
		// WaitingForComplete, completes the phase.
		if(m_TrackingContracts.All(c => c.State != ContractState.WaitingForComplete))
		{
			Complete(true);
		}
	}

	/// <summary>
	/// Subclasses choose which contracts to track; OnStarted reads Count and iterates the result,
	/// so it must not be null.
	/// </summary>
	protected abstract List<Contract> GetContracts();
}

public class PhaseWaitForTransportContractsCompletition : PhaseWaitForContractsCompletition
{
	protected override List<Contract> GetContracts()
	{
		// Takes the contracts that are still pending and whose item transport type is 1, 2 or 3.
		return ContractManager.Instance.Contracts
			.Where(arg => arg.State == ContractState.WaitingForComplete && IsTransportContract(arg))
				.ToList();
	}

	private bool IsTransportContract(Contract contract)
	{
		int transportType = contract.ItemData.m_transportType;
		return transportType == 1 ||
			   transportType == 2 ||
			   transportType == 3;
	}
}

public class PhaseWaitForMineContractsCompletition : PhaseWaitForContractsCompletition
{
	#region private fields

	private int m_MineGroupId;

	#endregion

	#region constructor

	public PhaseWaitForMineContractsCompletition(int mineGroupId)
	{
		m_MineGroupId = mineGroupId;
	}

	#endregion

	#region overrides

	/// <summary>
	/// Returns the pending contracts whose Id matches the Id of a route of the group's active mine;
	/// an unknown group or a group with no active mine gives an empty list, which makes the base
	/// phase complete at once.
	/// </summary>
	protected override List<Contract> GetContracts()
	{
		List<Contract> result = new List<Contract>();

		MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
		if(mineGroup != null && mineGroup.ActiveMine != null)
		{
			MineLogic mine = mineGroup.ActiveMine;
			result = ContractManager.Instance.Contracts.Where(c => c.State == ContractState.WaitingForComplete && mine.Routes.Any(r => r.Id == c.Id)).ToList();
		}

		return result;
	}

	#endregion
}

/// <summary>
/// Completes with true when the active window is a T, either already at start or after any
/// ShowWindow global event; otherwise it completes with false after the wait duration, which is 5
/// seconds by default.
/// </summary>
public class PhaseWaitForWindow<T>: TutorialPhase where T: UIBaseWindow
{
	private const float DEFAULT_WAIT_DURATION = 5.0f;

	#region private fields

	private float m_WaitDuration;

	private MonoBehaviour m_CoroutineHost;

	#endregion

	#region constructors

	public PhaseWaitForWindow() : this(DEFAULT_WAIT_DURATION)
	{

	}

	public PhaseWaitForWindow(float waitDuration)
	{
		m_WaitDuration = waitDuration;
	}

	#endregion

	#region overrides

	protected override void OnStarted()
	{
		// Registration also happens when the window is already active and Complete is called right
		// away; OnCompleted unregisters in both cases.
		GlobalEventManager.Instance.RegisterCallBack(GlobalEvent.ShowWindow, GlobalEventCallback);

		T activeWindow = WindowsManager.Instance.ActiveWindow as T;
		if(activeWindow != null)
		{
			Complete(true);
		}
		else
		{
			// создаем объект для обработки Coroutine
			m_CoroutineHost = new GameObject("PhaseWaitForWindow_COROUTINE_HOST").AddComponent<PhaseWaitForClick.CoroutineHost>();
			m_CoroutineHost.StartCoroutine(DiscardCoroutine());
		}
	}

	protected override void OnCompleted()
	{
		// Disable/stop coroutine
		if (m_CoroutineHost != null)
		{
			m_CoroutineHost.StopAllCoroutines();
			UnityEngine.Object.Destroy(m_CoroutineHost.gameObject);
			m_CoroutineHost = null;
		}

		GlobalEventManager.Instance.UnregisterCallBack(GlobalEvent.ShowWindow, GlobalEventCallback);
	}

	#endregion

	#region private methods

	private void GlobalEventCallback(GlobalEvent eventType, object arg)
	{
		// The event arguments are ignored and the active window is re-read, so a ShowWindow event
		// for some other window type leaves the phase waiting.
		T activeWindow = WindowsManager.Instance.ActiveWindow as T;
		if(activeWindow != null)
		{
			Complete(true);
		}
	}

	private IEnumerator DiscardCoroutine()
	{
		yield return new WaitForSeconds(m_WaitDuration);
		Complete(false);
	}

	#endregion
}

/// <summary>
/// Waits half a second, then shows the message for the given character at the given anchor and
/// completes; this phase never hides the message.
/// </summary>
public class PhaseShowMessage : TutorialPhase
{
	private int m_CharacterId;
	private string m_Message;
	private TutorialMessageAnchor m_Anchor;

	public PhaseShowMessage(int characterId, string message) :
		this(characterId, message, TutorialMessageAnchor.BottomLeft)
	{

	}

	public PhaseShowMessage(int characterId, string message, TutorialMessageAnchor anchor)
	{
		m_CharacterId = characterId;
		m_Message = message;
		m_Anchor = anchor;
	}

	protected override void OnStarted()
	{
		// Runs on the TutorialManager instance, so no per-phase host is created or destroyed.
		TutorialManager.Instance.StartCoroutine(WaitCoroutine(0.5f));
	}

	protected override void OnCompleted()
	{

	}

	#region private methods

	private IEnumerator WaitCoroutine(float duration)
	{
		yield return new WaitForSeconds(duration);
		GUIManager.Instance.TutorialMessage.Show(m_CharacterId, m_Message, m_Anchor);

		Complete(true);
	}
	#endregion
}

public class PhaseSendTutorialStatistic : TutorialPhase
{
	private int m_TutorialId;
	private int m_TutorialStep;

	public PhaseSendTutorialStatistic(int tutorialId, int tutorialStep)
	{
		m_TutorialId = tutorialId;
		m_TutorialStep = tutorialStep;
	}

	protected override void OnStarted()
	{
		// A failure while reporting is logged and swallowed, so statistics cannot block the
		// tutorial; Complete(true) runs either way.
		try
		{
			StatisticsManager.Instance.ReportTutorial(m_TutorialId, m_TutorialStep);
		}
		catch(Exception exr)
		{
			Debug.LogException(exr);
		}
		Complete(true);
	}
}
/// <summary>
/// Resets the purchase cooldown of a single item id and completes immediately.
/// </summary>
public class PhaseResetItemPurchaseCooldown : TutorialPhase
{
	public PhaseResetItemPurchaseCooldown(int itemId)
	{
		ItemId = itemId;
	}

	public int ItemId { get; private set; }

	protected override void OnStarted()
	{
		LimitedPurchasesManager.Instance.ResetItemCooldown(ItemId);
		Complete(true);
	}
}

public class PhaseZoomOutCityView : TutorialPhase
{
	public PhaseZoomOutCityView()
	{

	}

	protected override void OnStarted()
	{
		// Zooms out to MaxZoom only in city camera mode; in any other mode nothing changes, but
		// the phase still completes with true.
		if(GameManager.Instance.MainCameraMode == MainCameraMode.City)
		{
			GameManager.Instance.m_CityCamera.ZoomTo( GameManager.Instance.m_CityCamera.MaxZoom );
		}

		Complete(true);
	}
}

public class PhaseHideMessage : TutorialPhase
{
	public PhaseHideMessage()
	{

	}

	protected override void OnStarted()
	{
		GUIManager.Instance.TutorialMessage.Hide();

		Complete(true);
	}

	protected override void OnCompleted()
	{

	}
}

/// <summary>
/// Completes with true only when a free, unbroken engine with item id 14 at modification level 0
/// exists and research 3331 is found in the NotResearched state; any other case logs an error and
/// completes with false.
/// </summary>
public class PhaseResearchTutorialStartCheck : TutorialPhase
{
	public PhaseResearchTutorialStartCheck()
	{
	}

	protected override void OnStarted()
	{
		Complete(CheckStartConditions() == true);
	}

	private bool CheckStartConditions()
	{
		TransportEngine steamEngine = FindEngine(14, 0);
		if (steamEngine == null)
		{
			Debug.LogError("PhaseResearchTutorialStartCheck::CheckStartConditions engine not found");
			return false;
		}

		Research lifeSupport = ResearchManager.Instance.FindResearch(3331);
		if (lifeSupport == null || lifeSupport.State != ResearchState.NotResearched)
		{
			Debug.LogError("PhaseResearchTutorialStartCheck::CheckStartConditions invalid research");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns the first engine in TransportManager's list that meets all four conditions, or null
	/// if none does.
	/// </summary>
	private TransportEngine FindEngine(int engineItemId, int modificationLevel)
	{
		var engines = TransportManager.Instance.Engines;
		foreach(TransportEngine engine in engines)
		{
			if( engine.ItemData.m_itemId == engineItemId &&
				engine.Occupied == false &&
			    engine.Broken == false &&
			    engine.Modification.Level == modificationLevel)
			{
				return engine;
			}
		}
		return null;
	}
}

/// <summary>
/// Shows or hides the left HUD quest panel and shield panel according to the two flags, then
/// completes; the social flag drives ShieldPanel.
/// </summary>
public class PhaseSetQuestAndSocialPanelsVisibility : TutorialPhase
{
	#region constructor

	public PhaseSetQuestAndSocialPanelsVisibility(bool questPanelVisible, bool socialPanelVisible)
	{
		m_QuestPanelVisible = questPanelVisible;
		m_SocialPanelVisible = socialPanelVisible;
	}

	#endregion

	#region public properties

	public bool m_QuestPanelVisible;
	public bool m_SocialPanelVisible;

	#endregion

	protected override void OnStarted()
	{
		if(m_QuestPanelVisible)
		{
			GUIManager.Instance.LeftHud.QuestPanel.Show();
		}
		else
		{
			GUIManager.Instance.LeftHud.QuestPanel.Hide();
		}

		if(m_SocialPanelVisible)
		{
			GUIManager.Instance.LeftHud.ShieldPanel.Show();
		}
		else
		{
			GUIManager.Instance.LeftHud.ShieldPanel.Hide();
		}

		Complete(true);
	}
}

/// <summary>
/// Completes with true after the given number of seconds, 1 by default.
/// </summary>
public class PhaseWaitForSeconds : TutorialPhase
{
	private float m_Duration;

	public PhaseWaitForSeconds(float duration = 1.0f)
	{
		m_Duration = duration;
	}

	protected override void OnStarted()
	{
		TutorialManager.Instance.StartCoroutine(WaitCoroutine(m_Duration));
	}

	protected override void OnCompleted()
	{

	}

	#region private methods

	private IEnumerator WaitCoroutine(float duration)
	{
		yield return new WaitForSeconds(duration);

		Complete(true);
	}
	#endregion
}

public class PhaseOpenWindow : TutorialPhase
{
	public PhaseOpenWindow(string windowName, object windowContext, Func<object> windowContextBuilder = null)
	{
		WindowName = windowName;
		WindowContext = windowContext;
		WindowContextBuilder = windowContextBuilder;
	}

	public string WindowName { get; private set; }
	public object WindowContext { get; private set; }
	public Func<object> WindowContextBuilder { get; private set; }

	protected override void OnStarted()
	{
		// A builder, when given, wins over the fixed context and runs at phase start, so the
		// context reflects game state at that moment.
		object context = (WindowContextBuilder != null) ? WindowContextBuilder() : WindowContext;
		WindowsManager.Instance.OpenWindow(WindowName, context);
		Complete(true);
	}
}

public class PhaseOpenScienceQuarterWindow : TutorialPhase
{
	public PhaseOpenScienceQuarterWindow(int quarterItemId)
	{
		QuarterItemId = quarterItemId;
	}

	public int QuarterItemId { get; private set; }

	/// <summary>
	/// Opens the science quarter window for the first working quarter with the given item id, and
	/// completes with false when no such quarter is found.
	/// </summary>
	protected override void OnStarted()
	{
		ScienceQuarterLogic quarter = FindQuarter();
		if (quarter != null)
		{
			UIScienceQuarterWindow.ContextData context = new UIScienceQuarterWindow.ContextData()
			{
				m_Quarter = quarter
			};
			WindowsManager.Instance.OpenWindow(typeof(UIScienceQuarterWindow).Name, context);
			Complete(true);
		}
		else
		{
			Complete(false);
		}
	}

	/// <summary>
	/// Any null link in the chain from CityScreenManager to Quarters gives null; a matching quarter
	/// that is not a ScienceQuarterLogic also gives null through the as cast.
	/// </summary>
	private ScienceQuarterLogic FindQuarter()
	{
		CityScreenManager cityManager = CityScreenManager.Instance;
		if (cityManager != null && cityManager.m_cityScreen != null &&
			cityManager.m_cityScreen.m_cityLogic != null && cityManager.m_cityScreen.m_cityLogic.Quarters != null)
			{
				return cityManager.m_cityScreen.m_cityLogic.Quarters.FirstOrDefault(
					arg => arg.m_item.m_itemId == QuarterItemId && arg.State == QuarterState.Working) as ScienceQuarterLogic;
			}

		return null;
	}
}

#endregion
