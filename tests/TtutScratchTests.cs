using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TtutScratchTests
{
	readonly ITestOutputHelper o; public TtutScratchTests(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void ScratchRun()
	{
		TutorialTests.FinishTutorials();
		TutorialManager tutorials = TutorialManager.Instance;
		var profile = new Dictionary<string, object>();
		tutorials.Store(profile);
		profile["completed"] = ((List<object>)profile["completed"]).Where(id => (int)id != TutorialBuilder.FIRST_TUTORIAL_ID).ToList();
		tutorials.Restore(profile);
		Game.Run(0.1f);
		if (tutorials.ActiveTutorial?.Id != TutorialBuilder.FIRST_TUTORIAL_ID) tutorials.StartTutorial(TutorialBuilder.FIRST_TUTORIAL_ID);
		Tutorial tutorial = tutorials.ActiveTutorial;
		var phases = new List<string>();
		tutorial.PhaseFinishEvent += (t, p) => { phases.Add(p.GetType().Name); o.WriteLine(phases.Count + " " + p.GetType().Name + " w=" + WindowsManager.Instance.ActiveWindow?.name + " t=" + Time.time); };
		for (int i = 0; i < 300 && tutorial.State != TutorialState.Finished; i++)
		{
			Game.Run(0.5f);
			var b = GUIManager.Instance.TutorialButton.GetComponentsInChildren<UITutorialButton>().FirstOrDefault(x => x.gameObject.activeSelf);
			if (b != null) b.gameObject.SendMessage("OnClick");
		}
		o.WriteLine("state " + tutorial.State + " phases " + phases.Count);
	}
}
