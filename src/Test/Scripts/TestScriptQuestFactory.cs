/*
 * Returns fixed step lists for quest automation. One clicks every completed quest, collects drops
 * and closes the level-up window. The other closes all windows and accepts a given active quest
 * through the map event window, with one-second waits between the clicks.
 */
using System.Collections.Generic;
using Drameren.AutoTests;


public static class TestScriptQuestFactory
{
    public static List<AbstractScriptStep> StepsCompleteAllQuests()
    {
        return new List<AbstractScriptStep>
        {
            new WaitTimeScriptStep(1),
            new ClickOnAllQuestItemsStep(QuestState.Completed),
            new CollectAllDropStep(),
            new WaitTimeScriptStep(1),
            new ClickButtonInWindowStep<UILevelUpWindow>(ComponentId.ButtonClose), new WaitTimeScriptStep(1),
        };
    }
    
    public static List<AbstractScriptStep> StepsAcceptQuest(QuestItem quest)
    {
        return new List<AbstractScriptStep>
        {
            new CloseAllWindows(),
            new WaitTimeScriptStep(1),
            new ClickOnQuestItemStep(QuestState.Active, quest),
            new ClickButtonInWindowStep<UIMapEventInfoWindow>(ComponentId.ButtonOk),
            new WaitTimeScriptStep(1),
        };
    }
}
