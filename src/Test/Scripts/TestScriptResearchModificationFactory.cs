/*
 * Builds the click script that takes a research to Researched. It first walks the prerequisite
 * chain, following only the first required research at each level. Then, from the deepest
 * unfinished prerequisite up to the target, it focuses each one in the research window. It starts
 * any research not yet started, cheating in the start cost, and speeds each one up, cheating in
 * the rapid price. Research states are read while the list is built, not when the steps run.
 */
using System.Collections.Generic;
using Drameren.AutoTests;


public static class TestScriptResearchModificationFactory
{
    public static List<AbstractScriptStep> StepsCreateNewResearchModification(int researchId)
    {
        var steps = new List<AbstractScriptStep>();

        var allResearchToCreate = new List<Research>();
        var research = ResearchManager.Instance.FindResearch(researchId);
        // A researched target is not collected, so the list stays empty and an empty script is
        // returned.
        if (research.State != ResearchState.Researched)
        {
            allResearchToCreate.Add(research);
        }

        // Only a target not yet started walks its prerequisites; a target already being researched
        // is scripted alone.
        if (research.State == ResearchState.NotResearched)
        {
            var isIterating = true;
            while (isIterating)
            {
                if (research.Item.m_LockParametersEx.m_Researches != null
                    && research.Item.m_LockParametersEx.m_Researches.Length > 0)
                {
                    // Follows only the first entry of m_Researches; the walk stops at the first
                    // prerequisite that is missing or already researched.
                    research = ResearchManager.Instance.FindResearch(research.Item.m_LockParametersEx.m_Researches[0]);
                    if (research != null
                        && research.State != ResearchState.Researched)
                    {
                        allResearchToCreate.Add(research);
                    }
                    else
                    {
                        isIterating = false;
                    }
                }
                else
                {
                    isIterating = false;
                }
            }
        }

        if (allResearchToCreate.Count == 0) return steps;
        
        steps.Add(new ClickButtonInTestScriptEntity<BottomLeftPanel>(ComponentId.HudResearch));
        steps.Add(new WaitTimeScriptStep(1));

        // Runs backwards so the deepest prerequisite comes first: target C needing B, which needs
        // A, is collected as [C, B, A] and scripted as A, B, C.
        for (var i = allResearchToCreate.Count - 1; i >= 0; i--)
        {
            research = allResearchToCreate[i];
            // `research` is declared outside the loop and reassigned on each pass, so the lambda,
            // which runs later, needs its own per-iteration copy.
            var researchToFocus = research;
            steps.Add(new ActionScriptStep(() => { 
                (WindowsManager.Instance.ActiveWindow as UIResearchWindow).FocusResearch(researchToFocus.Item.m_itemId);
            }));
            steps.Add(new WaitTimeScriptStep(1));

            var isNeedCreate = research.State == ResearchState.NotResearched;
            if (isNeedCreate)
            {
                steps.Add(new WaitTimeScriptStep(1));
                steps.Add(new ClickButtonInWindowStep<UIResearchWindow>(ComponentId.Research, research.Item.m_itemId));
                steps.Add(new WaitTimeScriptStep(1));
                steps.AddRange(TestScriptResourceFactory.StepsResourcesForPay(research.GetStartResearchingPay()));
                steps.Add(new ClickButtonInWindowStep<UIResearchInfoWindow>(ComponentId.ButtonResearch));
                steps.Add(new WaitTimeScriptStep(1));
            }

            // State still holds its build-time value, so a research just scripted to start is
            // caught by NotResearched with a positive duration.
            var isNeedSpeedup = research.State == ResearchState.Researching ||
                                (research.State == ResearchState.NotResearched &&
                                 research.GetResearchingDuration() > 0);
            if (isNeedSpeedup)
            {
                steps.Add(new ClickButtonInWindowStep<UIResearchWindow>(ComponentId.Research, research.Item.m_itemId));
                steps.Add(new WaitTimeScriptStep(1));
                steps.AddRange(TestScriptResourceFactory.StepsResourcesForPay(research.Item.GetFastDeliveryPrice()));
                
                steps.Add(new ClickButtonInWindowStep<UIRapidWindow>(ComponentId.ButtonSpeedUp));
                steps.Add(new WaitTimeScriptStep(1));
            }
        }

        steps.Add(new ClickButtonInWindowStep<UIResearchWindow>(ComponentId.ButtonClose));

        // Adds one wait and close click for each collected research, after the research window is
        // closed.
        foreach (var i in allResearchToCreate)
        {
            steps.Add(new WaitTimeScriptStep(1));
            steps.Add(new ClickButtonInWindowStep<UINewResearchWindow>(ComponentId.ButtonClose));
        }

        return steps;
    }
}
