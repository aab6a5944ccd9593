/*
 * Tutorial phase that scrolls the active depot window to one engine and completes once that
 * engine's panel exists. The engine is either passed in or looked up in OnStarted through
 * PhaseHelperDepoWindow.FindEngine; with no depot window or no engine, the phase completes with
 * false. Otherwise a coroutine started on TutorialManager waits up to 5 seconds for the window's
 * ReadyFlag and then scrolls to the engine. After a further half second, it checks for the panel
 * every half second for up to 5 seconds and completes with true or false.
 */
using System;
using System.Collections;
using UnityEngine;

public class PhaseScrollDepoWindowToEngine : TutorialPhase {
  public PhaseScrollDepoWindowToEngine (TransportEngine engine)
  {
    this.Engine = engine;
    this.EngineItemId = 0;
    this.ModificationLevel = 0;
  }

  public PhaseScrollDepoWindowToEngine (int engineItemId, int modificationLevel)
  {
    this.Engine = null;
    this.EngineItemId = engineItemId;
    this.ModificationLevel = modificationLevel;
  }

  public TransportEngine Engine { get; private set; }

  public int EngineItemId { get; private set; }

  public int ModificationLevel { get; private set; }

  public Func<TransportEngine> EngineLocator { 
    get; 
    private set;
   }

  protected override void OnStarted ()
  {
    UIDepoWindow activeWindow = WindowsManager.Instance.ActiveWindow as UIDepoWindow;
    if (this.Engine == null) {
      this.Engine = PhaseHelperDepoWindow.FindEngine (this.EngineItemId, this.ModificationLevel);
    }
    if (activeWindow != null && this.Engine != null) {
      TutorialManager.Instance.StartCoroutine (this.WaitForScrollFinishedAndComplete (activeWindow, this.Engine.Id));
    } else {
      this.Complete (false);
    }
  }

  private IEnumerator WaitForScrollFinishedAndComplete (UIDepoWindow window, int engineId)
  {
    float timeoutTime = Time.time + 5f;
    while (Time.time < timeoutTime) {
      if (window.ReadyFlag) {
        break;
      }
      yield return new WaitForSeconds (0.1f);
    }
    if (!window.ReadyFlag) {
      this.Complete (false);

      yield break;
    }
    window.MoveToItemWithId (engineId, true);
    yield return new WaitForSeconds (0.5f);
    UIItemPanelView widget = null;
    timeoutTime = Time.time + 5f;
    while (Time.time < timeoutTime) {
      // A destroyed Unity window compares equal to null, which ends the wait early and completes
      // with false.
      if (window == null) {
        break;
      }
      widget = window.GetViewByEngineId (engineId);
      if (widget != null) {
        break;
      }
      yield return new WaitForSeconds (0.5f);
    }
    if (widget == null) {
      this.Complete (false);
      yield break;
    }
    this.Complete (true);
  }
}
