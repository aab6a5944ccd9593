/*
 * Shows an autoheal button for a running engine. The button is hidden unless the engine is
 * damageable. The icon is gray when autoheal is not installed, and colored at full or half alpha
 * when it is installed and enabled or disabled. The widget follows the bound engine's autoheal and
 * upgrade events, and a click opens the autoheal window for that engine.
 */
using UnityEngine;


public class UIEngineWindowAutoheal : UIDataWidget<TransportEngine>
{
  [SerializeField] private UIBaseButton m_MainButton;
  [SerializeField] private UITexturePlus m_MainTexture;

  public UIBaseButton MainButton
  {
    get { return m_MainButton; }
  }

  public UITexturePlus MainTexture
  {
    get { return m_MainTexture; }
  }
  
  protected override void OnInitialize()
  {
    base.OnInitialize();
    
    Refresh();
    
    MainButton.OnButtonClick += MainButton_ClickEvent;
  }

  /// <summary>
  /// Unsubscribe from the outgoing engine before the data is replaced, so a previous engine no
  /// longer refreshes this widget.
  /// </summary>
  protected override void OnDataChanging()
  {
    base.OnDataChanging();

    if (Data != null)
    {
      Data.AutohealInstalledChangeEvent -= Engine_AutohealInstalledChangeEvent;
      Data.AutohealEnabledChangeEvent -= Engine_AutohealEnabledChangeEvent;
      Data.Modification.UpgradeEvent -= Modification_UpgradeEvent;
    }
  }
  
  protected override void OnDataChanged()
  {
    base.OnDataChanged();

    // Refresh runs before subscribing; with null data it just hides the widget.
    Refresh();

    if (Data != null)
    {
      Data.AutohealInstalledChangeEvent += Engine_AutohealInstalledChangeEvent;
      Data.AutohealEnabledChangeEvent += Engine_AutohealEnabledChangeEvent;
      Data.Modification.UpgradeEvent += Modification_UpgradeEvent;
    }
  }

  private void Modification_UpgradeEvent(EngineModification sender)
  {
    Refresh();
  }

  private void Engine_AutohealEnabledChangeEvent(TransportEngine sender)
  {
    Refresh();
  }

  private void Engine_AutohealInstalledChangeEvent(TransportEngine sender)
  {
    Refresh();
  }

  private void MainButton_ClickEvent(UIBaseControl sender)
  {
    // The button is hidden when Data is null, but the click is still checked for null.
    if (Data != null)
    {
      UIAutohealWindow.ContextData contextData = new UIAutohealWindow.ContextData();
      contextData.m_Engine = Data;
      
      WindowsManager.Instance.OpenWindow("UIAutohealWindow", contextData, false);
    }
  }

  private void Refresh()
  {
    if (Data != null && Data.Damageable)
    {
      gameObject.SetActive(true);
      
      if (Data.AutohealInstalled)
      {
        if (Data.AutohealEnabled)
        {
          MainTexture.TextureName = "Textures/Dynamic/healer_color_128";
          MainTexture.m_TextureColor = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
          MainTexture.TextureName = "Textures/Dynamic/healer_color_128";
          MainTexture.m_TextureColor = new Color(1f, 1f, 1f, 0.5f);
        }
      }
      else
      {
        MainTexture.TextureName = "Textures/Dynamic/healer_gray_128";
        MainTexture.m_TextureColor = new Color(1f, 1f, 1f, 1f);
      }
    }
    else
    {
      gameObject.SetActive(false);
      MainTexture.TextureName = null;
    }
  }
}
