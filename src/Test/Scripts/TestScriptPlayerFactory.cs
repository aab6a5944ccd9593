/*
 * Builds a script that adds one CheatGetLevel step per level missing, then closes all windows.
 */
using System.Collections.Generic;
using Drameren.AutoTests;


public static class TestScriptPlayerFactory
{
    
    public static List<AbstractScriptStep> StepsReachLevel(int targetLevel)
    {
        var steps = new List<AbstractScriptStep>();
        // Read when the list is built; a target at or below the current level adds no level steps.
        var getLvlCount = targetLevel - PlayerProfileManager.Instance.PlayerLevel;
        for (int i = 0; i < getLvlCount; i++)
        {
            steps.Add(new CheatGetLevel());
        }
        steps.Add(new ActionScriptStep(WindowsManager.Instance.CloseAllWindows));
        return steps;
    }
}
