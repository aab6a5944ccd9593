/*
 * Tutorial click step that points at the info button of one engine's panel in the depot window
 * and, on click, opens the engine window with the chosen section in focus. The engine is either
 * passed in directly or looked up in InitAction by item id and modification level through
 * PhaseHelperDepoWindow.FindEngine. While Engine is null, FindTarget returns nothing and
 * ClickAction does nothing.
 */
using UnityEngine;

public class PhaseClickDepoWindowEngineInfo : PhaseClick {
  public PhaseClickDepoWindowEngineInfo (int engineItemId, int modificationLevel, UIEngineWindow.WindowSection windowSection = UIEngineWindow.WindowSection.Modifications)
  {
    this.Engine = null;
    this.EngineItemId = engineItemId;
    this.ModificationLevel = modificationLevel;
    this.WindowSection = windowSection;
  }

  public PhaseClickDepoWindowEngineInfo (TransportEngine engine, UIEngineWindow.WindowSection windowSection = UIEngineWindow.WindowSection.Modifications)
  {
    this.Engine = engine;
    // Item id and level stay zero because Engine is already set, so InitAction never runs a lookup
    // for this constructor.
    this.EngineItemId = 0;
    this.ModificationLevel = 0;
    this.WindowSection = windowSection;
  }

  public TransportEngine Engine { get; private set; }

  public int EngineItemId { get; private set; }

  public int ModificationLevel { get; private set; }

  public UIEngineWindow.WindowSection WindowSection { 
    get; 
    private set;
   }

  protected override void InitAction ()
  {
    if (this.Engine == null) {
      this.Engine = PhaseHelperDepoWindow.FindEngine (this.EngineItemId, this.ModificationLevel);
    }
  }

  protected override GameObject FindTarget ()
  {
    UIDepoWindow activeWindow = WindowsManager.Instance.ActiveWindow as UIDepoWindow;
    if (activeWindow != null && this.Engine != null) {
      UIItemPanelView viewByEngineId = activeWindow.GetViewByEngineId (this.Engine.Id);
      if (viewByEngineId != null) {
        return viewByEngineId.m_InfoButton.gameObject;
      }
    }
    return null;
  }

  /// <summary>
  /// Unlike FindTarget, this accepts any active window, not only a depot window, and returns its
  /// camera.
  /// </summary>
  protected override Camera FindCamera ()
  {
    UIBaseWindow activeWindow = WindowsManager.Instance.ActiveWindow;
    if (activeWindow != null) {
      return activeWindow.WindowCamera;
    }
    return null;
  }

  protected override TutorialArrowStyle GetArrowStyle ()
  {
    return TutorialArrowStyle.Left;
  }

  protected override void ClickAction ()
  {
    if (this.Engine != null) {
      UIEngineWindow.ContextData contextData = new UIEngineWindow.ContextData ();
      contextData.m_Data = this.Engine;
      contextData.m_FocusWindowSection = this.WindowSection;
      WindowsManager.Instance.OpenWindow ("UIEngineWindow", contextData, true, false);
    }
  }
}
