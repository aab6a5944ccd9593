/*
 * A test script whose single action step, when run, appends the administrator steps built by
 * TestScriptMineFactory for the active mine of group i.
 */
using Gamelogic.Extensions;
using Drameren.AutoTests;

public class TestScriptAddAdministrator : TestScript
{
    public TestScriptAddAdministrator(int i) : base("Add administrator", false, string.Empty)
    {
        Steps.Add(new ActionScriptStep(() =>
        {
            // Built when the action runs, not at construction, so the active mine is read at that
            // moment.
            Steps.AddRange
            (
                TestScriptMineFactory.StepsAddAdministrator
                    (
                        MineManager.Instance.GetMineGroup(i).ActiveMine
                    )
            );
        }));
    }
}
