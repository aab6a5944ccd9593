using System.Collections.Generic;
using System.Linq;

/// Starts the tutorial whose condition holds (its quest is among the actual quests, or its window is open),
/// runs it phase by phase (Tutorial) and stores which tutorials are done.
public class TutorialManager : BaseManager, IStorable, ITickable
{
    /// Tutorial id -> the quest item whose being actual starts it.
    private static readonly Dictionary<int, int> QUEST_TUTORIALS = new Dictionary<int, int>
    {
        { TutorialBuilder.FIRST_TUTORIAL_ID, TutorialBuilder.FIRST_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.MINE_EMPLOYE_TUTORIAL_ID, TutorialBuilder.MINE_EMPLOYE_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.AIR_TUTORIAL_ID, TutorialBuilder.AIR_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.AIR_EVENT_TUTORIAL_ID, TutorialBuilder.AIR_EVENT_QUEST_ITEM_ID },
        { TutorialBuilder.CRAFT_TUTORIAL_ID, TutorialBuilder.CRAFT_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.RESEARCH_TUTORIAL_ID, TutorialBuilder.RESEARCH_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.SNOW_EVENT_TUTORIAL_ID, TutorialBuilder.SNOW_EVENT_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.COFFEE_EVENT_TUTORIAL_ID, TutorialBuilder.COFFEE_EVENT_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.DURABILITY_TUTORIAL_ID, TutorialBuilder.DURABILITY_TUTORIAL_QUEST_ITEM_ID },
        { TutorialBuilder.OLD_RESEARCH_TUTORIAL_ID, TutorialBuilder.OLD_RESEARCH_TUTORIAL_ID },
        { TutorialBuilder.OLD_CRAFT_TUTORIAL_ID, TutorialBuilder.OLD_CRAFT_TUTORIAL_ID },
        { TutorialBuilder.OLD_DISMANTLE_TUTORIAL_ID, TutorialBuilder.OLD_DISMANTLE_TUTORIAL_ID },
        { TutorialBuilder.OLD_DURABILITY_TUTORIAL_ID, TutorialBuilder.OLD_DURABILITY_TUTORIAL_ID },
        { TutorialBuilder.OLD_QUARTER_WINDOW_TUTORIAL_ID, TutorialBuilder.OLD_QUARTER_WINDOW_TUTORIAL_ID },
        { TutorialBuilder.UPDATE_22_MAX_UPGRADE_TUTORIAL_ID, TutorialBuilder.UPDATE_22_MAX_UPGRADE_TUTORIAL_ID },
        { TutorialBuilder.UPDATE_22_AUTOHEAL_TUTORIAL_ID, TutorialBuilder.UPDATE_22_AUTOHEAL_TUTORIAL_ID },
        { TutorialBuilder.UPDATE_22_CHEST_TUTORIAL_ID, TutorialBuilder.UPDATE_22_CHEST_TUTORIAL_ID },
    };

    /// Tutorial id -> the window whose first opening starts it.
    private static readonly Dictionary<int, string> WINDOW_TUTORIALS = new Dictionary<int, string>
    {
        { TutorialBuilder.NEW_RESIDENT_QUARTER_TUTORIAL_ID, TutorialBuilder.NEW_RESIDENT_QUARTER_TUTORIAL_WINDOW_NAME },
        { TutorialBuilder.NEW_DEPO_TUTORIAL_ID, TutorialBuilder.NEW_DEPO_TUTORIAL_WINDOW_NAME },
    };

    private HashSet<int> m_CompletedTutorials = new HashSet<int>();

    public static TutorialManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<TutorialManager>() : null; }
    }

    public Tutorial ActiveTutorial { get; private set; }

    public bool IsFirstTutorialCompleted()
    {
        return IsTutorialCompleted(TutorialBuilder.FIRST_TUTORIAL_ID);
    }

    public bool IsTutorialCompleted(int tutorialId)
    {
        return m_CompletedTutorials.Contains(tutorialId);
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        GUIManager gui = GUIManager.Instance;
        if (gui != null && gui.TutorialButton != null)
        {
            gui.TutorialButton.SkipButtonClicked -= OnSkipButtonClicked;
            gui.TutorialButton.SkipButtonClicked += OnSkipButtonClicked;
        }
        if (gui != null && gui.SkipButton != null)
        {
            gui.SkipButton.SkipButtonClicked -= OnSkipButtonClicked;
            gui.SkipButton.SkipButtonClicked += OnSkipButtonClicked;
        }
    }

    public void Tick(float deltaTime)
    {
        if (ActiveTutorial == null)
        {
            int tutorialId = FindTutorialToStart();
            if (tutorialId != 0)
            {
                StartTutorial(tutorialId);
            }
        }
    }

    public bool StartTutorial(int tutorialId)
    {
        if (ActiveTutorial != null)
        {
            return false;
        }
        Tutorial tutorial = TutorialBuilder.CreateTutorial(tutorialId);
        if (tutorial == null)
        {
            m_CompletedTutorials.Add(tutorialId);
            return false;
        }
        ActiveTutorial = tutorial;
        tutorial.FinishEvent += OnTutorialFinished;
        tutorial.Start();
        if (ActiveTutorial == tutorial && GUIManager.Instance.TutorialButton != null)
        {
            GUIManager.Instance.TutorialButton.SkipButtonVisibile = tutorial.Skipable;
        }
        return true;
    }

    private int FindTutorialToStart()
    {
        QuestManager questManager = QuestManager.Instance;
        if (questManager != null)
        {
            foreach (KeyValuePair<int, int> pair in QUEST_TUTORIALS)
            {
                if (!m_CompletedTutorials.Contains(pair.Key) && questManager.ActualQuests.Any(q => q.ItemData.m_itemId == pair.Value))
                {
                    return pair.Key;
                }
            }
        }
        UIBaseWindow window = WindowsManager.Instance != null ? WindowsManager.Instance.ActiveWindow : null;
        if (window != null)
        {
            foreach (KeyValuePair<int, string> pair in WINDOW_TUTORIALS)
            {
                if (!m_CompletedTutorials.Contains(pair.Key) && window.name == pair.Value)
                {
                    return pair.Key;
                }
            }
        }
        return 0;
    }

    private void OnTutorialFinished(Tutorial tutorial)
    {
        tutorial.FinishEvent -= OnTutorialFinished;
        m_CompletedTutorials.Add(tutorial.Id);
        if (ActiveTutorial == tutorial)
        {
            ActiveTutorial = null;
        }
        GameManager.Instance.StoreImmediate();
    }

    private void OnSkipButtonClicked()
    {
        if (ActiveTutorial != null && ActiveTutorial.Skipable)
        {
            ActiveTutorial.Discard();
        }
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData["completed"] = m_CompletedTutorials.Cast<object>().ToList();
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        m_CompletedTutorials.Clear();
        if (gameData != null)
        {
            m_CompletedTutorials.UnionWith(TransportUtility.GetIds(gameData, "completed"));
        }
        return true;
    }
}
