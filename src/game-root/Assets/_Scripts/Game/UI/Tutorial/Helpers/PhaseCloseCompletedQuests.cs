/*
 * For each completed quest, collects every drop and then closes that quest. After all of them,
 * completes the step as succeeded.
 */
using System.Linq;

public class PhaseCloseCompletedQuests : TutorialPhase {
    public PhaseCloseCompletedQuests() {
    }
    protected override void OnStarted() {
        // The query is turned into an array first, so the loop does not enumerate ActualQuests
        // while quests are being closed.
        Quest[] completedQuests = (
            from arg in QuestManager.Instance.ActualQuests
            where arg.State == QuestState.Completed
            select arg).ToArray<Quest>();
        for (int i = 0; i < completedQuests.Length; i++) {
            Quest q = completedQuests[i];
            Drop[] drops = q.CreateDrop().ToArray();
            foreach (Drop d in drops) {
                d.Collect();
            }
            q.Close();
        }
        Complete(true);
    }
}
