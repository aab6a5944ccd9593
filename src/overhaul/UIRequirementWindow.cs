/*
 * A popup that lists the cost in a Pay: real money, game money and each required item, one row per
 * entry. It scales in when opened and scales out before it closes. Update runs the two animations
 * with flags that share a single elapsed-time counter. CloseWindow, which the close, build and
 * background buttons all call, starts the hide animation. Close itself is called only once the
 * shrink has finished.
 */
using Drameren;
using UnityEngine;

public class UIRequirementWindow : UIBaseWindow {

  public class Context {
    public Pay m_pay;
  }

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

  private bool m_startShow;
  private bool m_startHide;
  private float m_elapsedTime;
  private Context m_reqData;
  /// <summary>
  /// Length in seconds of both the show and the hide animation.
  /// </summary>
  private float m_showTime = 0.3f;

  protected override void OnOpened(object context) {
    m_reqData = context as Context;

    m_closeButton.OnButtonClick += OnCloseButtonClick;
    m_buildButton.OnButtonClick += OnBuildButtonClick;
    m_backgroundCollider.OnButtonClick += OnCloseButtonClick;

    CreateResourceList();

    // The window starts almost at zero scale so the show animation can grow it.
    transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
    m_startShow = true;
    m_elapsedTime = 0;

    // Sets this window as NGUI's fall-through target, so events that no other object handles are
    // sent here.
    UICamera.fallThrough = gameObject;
  }

  private void OnPress()
  {
    // Ignored while a hide is already running, so the hide does not restart.
    if (!m_startHide) {
      CloseWindow();
    }
  }

  private void Update() {

    // The show animation runs over m_showTime, and the last frame snaps the scale to exactly 1.
    if (m_startShow) {
      m_elapsedTime += Time.deltaTime;
      float s = Interpolate.BackEaseOut(0.0f, 1.0f, m_elapsedTime, m_showTime);
      transform.localScale = new Vector3(s, s, 1.0f);
      if (m_elapsedTime >= m_showTime) {
        m_startShow = false;
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
      }
    }

    // The hide animation turns the eased value s into 1 - s, so s = 1 gives zero scale. Close is
    // called on the frame the time runs out.
    if (m_startHide) {
      m_elapsedTime += Time.deltaTime;
      float s = Interpolate.BackEaseIn(0.0f, 1.0f, m_elapsedTime, m_showTime);
      transform.localScale = new Vector3(1.0f - s, 1.0f - s, 1.0f);
      if (m_elapsedTime >= m_showTime) {
        m_startHide = false;
        Close();
      }
    }
  }

  protected override void OnClosed() {
    m_closeButton.OnButtonClick -= OnCloseButtonClick;
    m_buildButton.OnButtonClick -= OnBuildButtonClick;
  }

  private void CreateResourceList() {
    Tools.DestroyAllChildren(m_resourceList.transform);

    // Money rows are added only for positive amounts, and a null item list adds no rows. Rows
    // appear in this order: real money, game money, then items.
    if (m_reqData.m_pay.m_RealMoney > 0) {
      var item = AddResourceItemToList();
      item.ResourceLabel.text = m_reqData.m_pay.m_RealMoney.ToString();
      item.ResourceIcon.TextureId = 900003;
    }
    if (m_reqData.m_pay.m_GameMoney > 0) {
      var item = AddResourceItemToList();
      item.ResourceLabel.text = m_reqData.m_pay.m_GameMoney.ToString();
      item.ResourceIcon.TextureId = 900004;
    }
    if (m_reqData.m_pay.m_Items != null) {
      foreach (var item in m_reqData.m_pay.m_Items) {
        var resourceItem = AddResourceItemToList();
        resourceItem.ResourceLabel.text = item.m_Amount.ToString();
        resourceItem.ResourceIcon.TextureId = item.m_ItemId;
      }
    }

    // Asks the grid to lay out its rows again.
    m_resourceList.repositionNow = true;
  }

  private UIUpgradePanelResourceItem AddResourceItemToList() {
    // Loads the row prefab by path for every row.
    GameObject prefab = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/UpgradePanelResourceItem") as GameObject;
    GameObject itemObj = Tools.Instantiate(prefab, m_resourceList.gameObject);

    UIUpgradePanelResourceItem resobarresourceitem = itemObj.GetComponent<UIUpgradePanelResourceItem>();
    return resobarresourceitem;
  }

  /// <summary>
  /// Resetting the shared timer here makes the hide run for its full length, even if it interrupts
  /// the show animation.
  /// </summary>
  private void CloseWindow() {
    m_startHide = true;
    m_elapsedTime = 0;
  }

  private void OnCloseButtonClick(UIBaseControl obj)
  {
    CloseWindow();
  }

  private void OnBuildButtonClick(UIBaseControl obj)
  {
    // The build button closes the window in the same way as the close button.
    CloseWindow();
  }
}
