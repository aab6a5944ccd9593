/*
 * A script step that clicks the BuildingShield component of the active mine in a given mine group.
 * An optional predicate, given that mine, can skip the click.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClickMineShieldStep : Drameren.AutoTests.AbstractScriptStep
{
    private int m_MineGroupId;
    /// <summary>
    /// Receives the active mine, which can be null.
    /// </summary>
    private Func<MineLogic, bool> m_SkipClickCondition;

    public ClickMineShieldStep(int mineGroupId, Func<MineLogic, bool> skipClickCondition = null)
    {
        m_MineGroupId = mineGroupId;
        m_SkipClickCondition = skipClickCondition;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        // Reads whichever mine is active in the group when the step runs.
        var entity = MineManager.Instance.GetMineGroup(m_MineGroupId).ActiveMine;
        ITestScriptEntity mine = entity;

        var skip = m_SkipClickCondition != null && m_SkipClickCondition.Invoke(entity);

        // The skip takes precedence over the null check, so a skipped step succeeds even with no
        // active mine.
        if (skip)
        {
            IsSucceeded = true;
            FailMessage = "Skipped";
        }
        else
        if (mine != null)
        {
            IsSucceeded = mine.CallEvent(ComponentId.BuildingShield, UIEventId.OnClick);
            // Set on success too; meaningful only when CallEvent returned false.
            FailMessage = "Failed to call event";
        }
        else
        {
            IsSucceeded = false;
            FailMessage = string.Format("Failed to find active map in group {0}", m_MineGroupId);
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickMineShieldStep]");
    }
}
