using System.Collections;
using System.Linq;
using UnityEngine;

/// Clicks, one after the other, every quest item of the HUD quest panel whose quest is in the given state.
public class ClickOnAllQuestItemsStep : Drameren.AutoTests.AbstractScriptStep
{
    private QuestState m_QuestState;

    public ClickOnAllQuestItemsStep(QuestState questState)
    {
        m_QuestState = questState;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        var panel = GUIManager.Instance.LeftHud.QuestPanel;
        var items = panel.PlotQuestList.Items.Concat(panel.RegularQuestList.Items).Where(item => item.Quest.State == m_QuestState).ToList();
        foreach (ITestScriptEntity item in items)
        {
            item.CallEvent(ComponentId.QuestMainButton, UIEventId.OnClick);
            yield return new WaitForSeconds(0.5f);
        }
        IsSucceeded = true;
    }

    override public string ToString()
    {
        return string.Format("[ClickOnAllQuestItems questState = {0}]", m_QuestState);
    }
}
