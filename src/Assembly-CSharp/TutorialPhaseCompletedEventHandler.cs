/*
 * Delegate that receives a TutorialPhase sender and a success flag.
 */
using UnityEngine;



public delegate void TutorialPhaseCompletedEventHandler(TutorialPhase sender, bool success  )  ;
