/*
 * A script step that presses the tutorial button after the end of the current frame. A missing
 * button counts as failure only while a tutorial is active.
 */
using System.Collections;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public class ClickTutorialButton : Drameren.AutoTests.AbstractScriptStep
{
    public ClickTutorialButton()
    {
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));
        // Lets the current frame finish rendering before the lookup.
        yield return new WaitForEndOfFrame();

        var tutorialButton = Object.FindObjectOfType<UITutorialButton>();
        if (tutorialButton == null)
        {
            // With no active tutorial, a missing button is expected and the step succeeds.
            if (TutorialManager.Instance.ActiveTutorial != null)
            {
                IsSucceeded = false;
                FailMessage = "Cant find tutorial button";
            }
            else
            {
                IsSucceeded = true;
            }
        }
        else
        {
            // Unity's SendMessage calls the method named by OnClick's string value on the button's
            // GameObject.
            tutorialButton.SendMessage(UIEventId.OnClick.GetStringValue());
            IsSucceeded = true;
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickTutorialButton]");
    }
}
