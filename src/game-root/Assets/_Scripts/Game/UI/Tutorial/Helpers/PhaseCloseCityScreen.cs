/*
 * Hides the city screen, then completes at once as succeeded.
 */
using UnityEngine;

public class PhaseCloseCityScreen : TutorialPhase{
    public PhaseCloseCityScreen(){
    }
    protected override void OnStarted(){
        GameManager.Instance.HideCityScreen();
        Complete(true);
    }
}
