using System.Collections;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

// A quest in the HUD's quest list: its picture and name, a bubble with its description, and buttons that
// open the quest window.
public class UIQuestItem : MonoBehaviour, ITestScriptEntity
{
	[SerializeField] private UIBaseButton m_MainButton;
	[SerializeField] private UIBaseButton m_InfoButton;
	[SerializeField] private UIBaseImage m_Image;
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private GameObject m_MainInfo;
	[SerializeField] private GameObject m_Bubble;
	[SerializeField] private UILabel m_BubbleLabel;

	private Quest m_Quest;

	public UIBaseButton MainButton { get { return m_MainButton; } }

	public UIBaseButton InfoButton { get { return m_InfoButton; } }

	public UIBaseImage Image { get { return m_Image; } }

	public bool InfoButtonPulsationEnabled { get; set; }

	public bool WasBubbleShown { get; private set; }

	public Quest Quest
	{
		get { return m_Quest; }
		set
		{
			m_Quest = value;
			if (m_NameLabel != null)
			{
				m_NameLabel.text = LocMan.GetStr(value.ItemData.m_itemNameKey);
			}
			if (m_Image != null)
			{
				m_Image.TextureId = value.ItemData.m_itemId;
			}
			if (m_BubbleLabel != null)
			{
				m_BubbleLabel.text = LocMan.GetStr(value.ItemData.m_itemDescriptionKey);
			}
		}
	}

	private void Awake()
	{
		if (m_MainButton != null)
		{
			m_MainButton.OnButtonClick += OnButtonClick;
		}
		if (m_InfoButton != null)
		{
			m_InfoButton.OnButtonClick += OnButtonClick;
		}
		HideBubble(true);
	}

	private void OnButtonClick(UIBaseControl sender)
	{
		HideBubble(false);
		Open(m_Quest);
	}

	// Opens the quest's window, or for a completed quest the finish window that gives its reward.
	public static void Open(Quest quest)
	{
		WindowsManager.Instance.OpenWindow(quest.State == QuestState.Completed ? "UIQuestFinishWindow" : "UIQuestWindow", quest, true, false);
	}

	public void SetVisualMainInfo(bool show)
	{
		if (m_MainInfo != null)
		{
			m_MainInfo.SetActive(show);
		}
	}

	public void Open(float duration, float delay)
	{
		gameObject.SetActive(true);
	}

	public void Close(float duration, float delay)
	{
		StartCoroutine(Hide(delay + duration));
	}

	private IEnumerator Hide(float delay)
	{
		yield return new WaitForSeconds(delay);
		gameObject.SetActive(false);
	}

	public void ShowBubble()
	{
		WasBubbleShown = true;
		if (m_Bubble != null)
		{
			m_Bubble.SetActive(true);
		}
	}

	public void HideBubble(bool immediate)
	{
		if (m_Bubble != null)
		{
			m_Bubble.SetActive(false);
		}
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
	{
		UIBaseButton button = componentIdentifier == ComponentId.QuestMainButton || componentIdentifier == ComponentId.Own ? m_MainButton
			: componentIdentifier == ComponentId.ButtonInfo ? m_InfoButton : null;
		if (button == null)
		{
			return false;
		}
		button.SendMessage(eventIdentifier.GetStringValue());
		return true;
	}
}
