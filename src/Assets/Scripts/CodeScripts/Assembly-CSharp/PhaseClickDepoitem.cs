/*
 * Tutorial click step that picks a free train in the depot, scrolls the depot window to it and
 * points at its main button; the click then selects that engine's slot for exchange. FindTarget
 * stores the chosen engine in m_HiglightEngine and ClickAction reads it afterwards, so the click
 * only acts on an engine chosen by an earlier FindTarget call.
 */
using System;
using System.Linq;
using UnityEngine;

public class PhaseClickDepoitem : PhaseClick {
  private TransportEngine m_HiglightEngine;

  public bool m_Exploitable;

  public PhaseClickDepoitem (bool exploitable)
  {
    this.m_Exploitable = exploitable;
  }

  protected override GameObject FindTarget ()
  {
    UIDepoWindow activeWindow = WindowsManager.Instance.ActiveWindow as UIDepoWindow;
    if (activeWindow != null) {
      // Keeps trains that are neither broken nor occupied and whose Exploitable flag equals
      // m_Exploitable, then takes the one with the lowest m_sortIndex; null when none match, which
      // leaves no target.
      this.m_HiglightEngine = TransportManager.Instance.Engines.Where<TransportEngine> (item => { return item.Type == TransportType.Train && !item.Broken && !item.Occupied && item.Exploitable == m_Exploitable; }).OrderBy<TransportEngine, int> (item => item.ItemData.m_sortIndex).FirstOrDefault<TransportEngine> ();
      if (this.m_HiglightEngine != null) {
        activeWindow.MoveToItemWithId (this.m_HiglightEngine.Id, true);
        UIItemPanelView viewByEngineId = activeWindow.GetViewByEngineId (this.m_HiglightEngine.Id);
        if (viewByEngineId != null) {
          return viewByEngineId.m_MainButton.gameObject;
        }
      }
    }
    return null;
  }

  protected override Camera FindCamera ()
  {
    UIDepoWindow activeWindow = WindowsManager.Instance.ActiveWindow as UIDepoWindow;
    if (activeWindow != null) {
      return activeWindow.WindowCamera;
    }
    return null;
  }

  protected override void ClickAction ()
  {
    base.ClickAction ();
    UIDepoWindow activeWindow = WindowsManager.Instance.ActiveWindow as UIDepoWindow;
    if (activeWindow != null && this.m_HiglightEngine != null) {
      activeWindow.ClickOnSlotForExchangeById (this.m_HiglightEngine.Id);
    }
  }

  protected override TutorialArrowStyle GetArrowStyle ()
  {
    return TutorialArrowStyle.Left;
  }
}
