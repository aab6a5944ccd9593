/*
 * A reward popup that shows one row per Drop, each with its amount and texture, and closes at once
 * when the close, build or background button is clicked. It takes a RewardWindowData as its
 * context and rebuilds the rows every time it opens.
 */
using System.Collections.Generic;
using Drameren;
using UnityEngine;

public class RewardWindowData
{
  /// <summary>
  /// Drops to list. OnOpened expects this list to be set.
  /// </summary>
  public List<Drop> m_drop;
}

public class UIRewardWindow : UIBaseWindow
{
  [SerializeField]
  private UIBaseButton m_closeButton;

  [SerializeField]
  private UICenteredGrid m_resourceList;

  [SerializeField]
  private UIBaseButton m_buildButton;

  [SerializeField]
  private UISlicedTiledSprite m_background;

  [SerializeField]
  private UIBaseButton m_backgroundCollider;

  private RewardWindowData m_reqData;

  protected override void OnOpened(object context)
  {
    m_reqData = context as RewardWindowData;

    m_closeButton.OnButtonClick += OnCloseButtonClick;
    m_buildButton.OnButtonClick += OnBuildButtonClick;
    m_backgroundCollider.OnButtonClick += OnCloseButtonClick;

    CreateResourceList();
  }

  protected override void OnClosed()
  {
    m_closeButton.OnButtonClick -= OnCloseButtonClick;
    m_buildButton.OnButtonClick -= OnBuildButtonClick;
  }

  private void CreateResourceList()
  {
    // Clears the rows from any earlier opening before adding new ones.
    Tools.DestroyAllChildren(m_resourceList.transform);

    foreach (var drop in m_reqData.m_drop)
    {
        var item = AddResourceItemToList();
        item.ResourceLabel.text = drop.Amount.ToString();
        // Each drop supplies its own texture id.
        item.ResourceIcon.TextureId = drop.GetTextureId();
    }

    m_resourceList.repositionNow = true;
  }

  private UIUpgradePanelResourceItem AddResourceItemToList()
  {
    // Loads the row prefab by path for every drop.
    GameObject prefab = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/UpgradePanelResourceItem") as GameObject;
    GameObject itemObj = Tools.Instantiate(prefab, m_resourceList.gameObject);

    UIUpgradePanelResourceItem resobarresourceitem = itemObj.GetComponent<UIUpgradePanelResourceItem>();
    return resobarresourceitem;
  }

  private void OnCloseButtonClick(UIBaseControl obj)
  {
    Close();
  }

  private void OnBuildButtonClick(UIBaseControl obj)
  {
    Close();
  }
}
