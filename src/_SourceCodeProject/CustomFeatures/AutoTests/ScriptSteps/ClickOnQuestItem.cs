/*
 * A script step that clicks the main button of a quest item in the left HUD quest panel. The item
 * is chosen by quest state and, optionally, by a specific quest.
 */
using System.Collections;
using System.Linq;

public class ClickOnQuestItemStep : Drameren.AutoTests.AbstractScriptStep
{
    private QuestState m_QuestState;
    /// <summary>
    /// Optional; when null, any quest in m_QuestState qualifies.
    /// </summary>
    private QuestItem m_Item;

    public ClickOnQuestItemStep(QuestState questState, QuestItem questItem)
    {
        m_QuestState = questState;
        m_Item = questItem;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        var questItem = DetermineQuestItem();

        ITestScriptEntity testScriptEntity = questItem;
        if (testScriptEntity == null)
        {
            IsSucceeded = false;
            FailMessage = "Cant find quest item";
        }
        else
        {
            // CallEvent's result is ignored, so a found item always counts as success.
            testScriptEntity.CallEvent(ComponentId.QuestMainButton, UIEventId.OnClick);
            IsSucceeded = true;
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickOnQuestItem questState = {0}, item = {1}]", m_QuestState, m_Item);
    }

    /// <summary>
    /// With m_Item set, only the list matching its m_Plot flag is searched, for an item with both
    /// the wanted state and the same item id. Otherwise the plot list and then the regular list are
    /// searched for state alone. Returns null when nothing matches.
    /// </summary>
    private UIQuestItem DetermineQuestItem()
    {
        UIQuestItem foundItem;
        if (m_Item != null)
        {
            var questList = m_Item.m_Plot ? GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList : GUIManager.Instance.LeftHud.QuestPanel.RegularQuestList;
            foundItem = questList.Items.FirstOrDefault(item => item.Quest.State == m_QuestState && item.Quest.ItemData.m_itemId == m_Item.m_itemId);
        }
        else
        {
            // Concat keeps plot quests ahead of regular ones, so a matching plot quest wins.
            foundItem = GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList.Items.Concat(GUIManager.Instance.LeftHud.QuestPanel.RegularQuestList.Items).FirstOrDefault(item => item.Quest.State == m_QuestState);
        }

        return foundItem;
    }
}
