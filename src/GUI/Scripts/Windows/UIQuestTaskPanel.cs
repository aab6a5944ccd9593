/*
 * Displays one quest task: its icon, localized description and value/target progress, plus either
 * guide and quick-complete buttons or a completion mark. Assigning Task moves the Completed and
 * ValueChanged subscriptions to the new task and redraws the panel, and each later change on that
 * task redraws it again. Button clicks are raised again as events that carry this panel, so the
 * owner can tell which task was clicked.
 */
using System;
using UnityEngine;

public class UIQuestTaskPanel : MonoBehaviour
{
    [SerializeField]
    private UIBaseImage m_Image;

    [SerializeField]
    private UILabel m_DescriptionLabel;

    [SerializeField]
    private UILabel m_ProgressLabel;

    [SerializeField]
    private UIBaseButton m_GuideButton;

    [SerializeField]
    private UIBaseButton m_RapidCompleteButton;

    [SerializeField]
    private UILabel m_RapidCompleteButtonLabel;

    [SerializeField]
    private UIBaseImage m_RapidCompleteButtonImage;

    [SerializeField]
    private GameObject m_CompleteMark;

    public event Action<UIQuestTaskPanel> OnGuideButtonClick;

    public event Action<UIQuestTaskPanel> OnRapidCompleteButtonClick;

    public UIBaseButton GuideButton
    {
        get
        {
            return m_GuideButton;
        }
    }

    public UIBaseButton RapidCompleteButton
    {
        get
        {
            return m_RapidCompleteButton;
        }
    }

    private QuestTask m_Task;

    public QuestTask Task
    {
        get
        {
            return m_Task;
        }

        set
        {
            // The old task is unhooked before the new one is stored, so a replaced task can no
            // longer redraw this panel. Assigning null only unhooks and skips Refresh, so the old
            // content stays visible until the panel is hidden or given a new task.
            if (m_Task != value)
            {
                if (m_Task != null)
                {
                    m_Task.Completed -= OnTaskCompleted;
                    m_Task.ValueChanged -= OnTaskValueChanged;
                }

                m_Task = value;

                if (m_Task != null)
                {
                    Refresh();
                    m_Task.Completed += OnTaskCompleted;
                    m_Task.ValueChanged += OnTaskValueChanged;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Unhooks so that a task outliving this panel does not call Refresh on a destroyed object.
        if (m_Task != null)
        {
            m_Task.Completed -= OnTaskCompleted;
            m_Task.ValueChanged -= OnTaskValueChanged;
        }
    }

    private void OnTaskValueChanged(QuestTask obj)
    {
        Refresh();
    }

    private void OnTaskCompleted(QuestTask obj)
    {
        Refresh();
    }

    private void Start()
    {
        // Buttons are hooked once for the panel's lifetime, so reusing the panel through Task
        // assignment adds no further handlers.
        m_RapidCompleteButton.OnButtonClick += OnRapidCompleteButtonClicked;
        m_GuideButton.OnButtonClick += OnGuideButtonClicked;
    }

    private void OnGuideButtonClicked(UIBaseControl obj)
    {
        if (OnGuideButtonClick != null)
        {
            OnGuideButtonClick(this);
        }
    }

    private void OnRapidCompleteButtonClicked(UIBaseControl obj)
    {
        if (OnRapidCompleteButtonClick != null)
        {
            OnRapidCompleteButtonClick(this);
        }
    }

    private void Refresh()
    {
        if (m_Task != null)
        {
            m_Image.TextureId = m_Task.ItemData.m_itemId;
            m_DescriptionLabel.text = LocMan.GetStr(m_Task.ItemData.m_itemDescriptionKey);
            m_ProgressLabel.text = string.Format("{0}/{1}", m_Task.Value, m_Task.TargetValue);
            // Both buttons show only while the task is not completed; below, the quick-complete
            // button is then switched again according to its price.
            m_RapidCompleteButton.gameObject.SetActive(m_Task.State != QuestTaskState.Completed);
            m_GuideButton.gameObject.SetActive(m_Task.State != QuestTaskState.Completed);
            m_CompleteMark.SetActive(Task.State == QuestTaskState.Completed);

            if (m_Task.State != QuestTaskState.Completed)
            {
                // The real price wins: when both prices are set, only the real one is shown. When
                // neither is set, the button stays hidden.
                if (m_Task.ItemData.m_fastDeliveryPriceReal > 0)
                {
                    m_RapidCompleteButton.gameObject.SetActive(true);
                    m_RapidCompleteButtonLabel.text = LocMan.GetStrFormat("skip_quest_button", m_Task.ItemData.m_fastDeliveryPriceReal);
                    m_RapidCompleteButtonImage.TextureId = 900003;
                    m_RapidCompleteButton.GetComponentInChildren<UISprite>().spriteName = "gold_button";
                }
                else if (m_Task.ItemData.m_fastDeliveryPriceGame > 0)
                {
                    m_RapidCompleteButton.gameObject.SetActive(true);
                    m_RapidCompleteButtonLabel.text = LocMan.GetStrFormat("skip_quest_button", m_Task.ItemData.m_fastDeliveryPriceGame);
                    m_RapidCompleteButtonImage.TextureId = 900004;
                    m_RapidCompleteButton.GetComponentInChildren<UISprite>().spriteName = "blue_button";
                }
                else
                {
                    m_RapidCompleteButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // With no task, the icon, both labels and the quick-complete button are cleared, while
            // the guide button and the completion mark keep their last state.
            m_Image.TextureId = 0;
            m_DescriptionLabel.text = string.Empty;
            m_ProgressLabel.text = string.Empty;
            m_RapidCompleteButton.gameObject.SetActive(false);
        }
    }
}
