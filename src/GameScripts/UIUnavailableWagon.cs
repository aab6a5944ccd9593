/*
 * Fills an item panel for a wagon that can't be used until a certain engine is present. Awake
 * caches the UIItemPanelView on the same GameObject and subscribes to its buttons, and OnDestroy
 * unsubscribes. Init, which must run after Awake, shows the wagon's name, image and background
 * with a message naming the needed engine. It hides the main button, repair panel, rating and
 * durability bar. Only the info button acts, opening the wagon's information window.
 */
using UnityEngine;

public class UIUnavailableWagon : MonoBehaviour
{

	public WagonItem WagonItem { get; private set; }
	public TransportItem ActiveEngineItem { get; private set; }

    UIItemPanelView m_PanelView;
    bool m_IsTransportWindowPanel;

	// Use this for initialization
	void Awake () {
        // Needs a UIItemPanelView on the same GameObject; the handlers and Init use it without a
        // check.
        m_PanelView = GetComponent<UIItemPanelView>();
        m_PanelView.OnMainButtonClick += OnMainButtonClick;
        m_PanelView.OnInfoButtonClick += OnInfoButtonClick;
    }
    void OnDisable()
    {

    }

	void OnDestroy () {
        if (m_PanelView)
        {
            m_PanelView.OnMainButtonClick -= OnMainButtonClick;
            m_PanelView.OnInfoButtonClick -= OnInfoButtonClick;
        }
    }

    public void Init(WagonItem wagon, TransportItem engine)
    {
        WagonItem = wagon;
        ActiveEngineItem = engine;
        
        m_PanelView.SetEmpty();
        m_PanelView.m_IconBackground.gameObject.SetActive(true);
        m_PanelView.m_InfoButton.gameObject.SetActive(true);
        m_PanelView.m_InfoPanel.gameObject.SetActive(true);
        m_PanelView.m_InfoLabel.gameObject.SetActive(true);
        m_PanelView.m_RepairPanel.gameObject.SetActive(false);

        // The engine's localized name fills the need_transport message, so engine must not be
        // null.
        m_PanelView.m_InfoLabel.text =  LocMan.GetStrFormat("need_transport", LocMan.GetStr(ActiveEngineItem.m_itemNameKey));

        m_PanelView.m_MainButton.gameObject.SetActive(false);

        m_PanelView.m_ItemNameLabel.text = LocMan.GetStr(wagon.m_itemNameKey);
        m_PanelView.m_TopCableFix.gameObject.SetActive(false);
        m_PanelView.m_itemImageTransport.gameObject.SetActive(true);
        m_PanelView.m_itemImageGoods.gameObject.SetActive(false);
        // The wagon's item id serves as the texture id of its image.
        m_PanelView.m_itemImageTransport.TextureId = wagon.m_itemId;
        m_PanelView.m_RatingObject.gameObject.SetActive(false);

        // A Gold inventory back gives the gold background; every other value gives the default
        // one.
        if (WagonItem.m_InventoryBack == ItemInventoryBack.Gold)
        {
            m_PanelView.SetBackground(UIItemPanelView.BackgroundType.Gold);
        }
        else
        {
            m_PanelView.SetBackground(UIItemPanelView.BackgroundType.Default);
        }
        m_PanelView.SetMainContentOffset(Vector3.zero);

        // The durability bar is optional on the panel, so it is hidden only when present.
        if (m_PanelView.DurabilityBar != null)
        {
            m_PanelView.DurabilityBar.gameObject.SetActive(false);
        }
    }

    void OnMainButtonClick(UIItemPanelView itemPanelView)
    {
    }

    void OnInfoButtonClick(UIItemPanelView itemPanelView)
    {
        // Does nothing until Init has set a wagon.
        if (WagonItem != null)
        {
            UiUtility.ShowObjectInformationWindow(WagonItem);
        }
    }
}
