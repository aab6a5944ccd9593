using UnityEngine;

// A service panel in the transport lists (academy, buying transport for gold or silver, a free slot,
// assembling): says what it offers and opens the window that offers it.
[RequireComponent(typeof(UIItemPanelView))]
public class UIItemPanel : MonoBehaviour
{
	public enum UIItemPanelType
	{
		academy,
		buygold,
		buysilver,
		addslot,
		assemble
	}

	public GameObject m_TopCableFix;

	private UIItemPanelView m_View;

	public UIItemPanelType PanelType { get; private set; }

	public TransportInventorySection Section { get; private set; }

	public static UIItemPanel CreatePanel(GameObject parent)
	{
		GameObject prefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/UIItemPanel") as GameObject;
		return Drameren.Tools.Instantiate(prefab, parent).GetComponent<UIItemPanel>();
	}

	public void Init(UIItemPanelType panelType, UITransportInventoryWindow.InventorySection section)
	{
		Init(panelType, (TransportInventorySection)section);
	}

	public void Init(UIItemPanelType panelType, TransportInventorySection section)
	{
		PanelType = panelType;
		Section = section;
		if (m_View == null)
		{
			m_View = GetComponent<UIItemPanelView>();
			if (m_View == null)
			{
				m_View = gameObject.AddComponent<UIItemPanelView>();
			}
			m_View.OnMainButtonClick += OnClick;
			m_View.OnPanelButtonClick += OnClick;
		}
		m_View.SetEmpty();
		m_View.SetBackground(panelType == UIItemPanelType.buygold ? UIItemPanelView.BackgroundType.Gold : UIItemPanelView.BackgroundType.Default);
		string key = "item_panel_" + panelType + "_" + section.ToString().ToLowerInvariant();
		if (m_View.m_ItemNameLabel != null)
		{
			m_View.m_ItemNameLabel.text = LocMan.GetStr(key);
		}
		if (m_View.m_MainButton != null)
		{
			m_View.m_MainButton.Init(new PanelButtonConfig(panelType == UIItemPanelType.buygold ? PanelButtonConfig.BackgroundColor.Gold : PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr(key + "_button")));
		}
	}

	private TransportType SectionTransportType
	{
		get { return Section == TransportInventorySection.Water ? TransportType.Water : Section == TransportInventorySection.Air ? TransportType.Air : TransportType.Train; }
	}

	private void OnClick(UIItemPanelView view)
	{
		switch (PanelType)
		{
			case UIItemPanelType.addslot:
				WindowsManager.Instance.OpenWindow("UINewSlotWindow", new UINewSlotWindow.Context { m_TransportType = SectionTransportType }, true, false);
				break;
			case UIItemPanelType.assemble:
				WindowsManager.Instance.OpenWindow("UICraftWindow", new UICraftWindow.ContextData { m_FocusWindowSection = SectionTransportType == TransportType.Air ? UICraftWindow.WindowSection.Air : SectionTransportType == TransportType.Water ? UICraftWindow.WindowSection.Water : UICraftWindow.WindowSection.Train }, true, false);
				break;
			default:
				ShopSection shopSection = PanelType == UIItemPanelType.academy ? ShopSection.Administrator : ShopSection.Special;
				WindowsManager.Instance.OpenWindow("UIShopWindow", new UIShopWindow.Context { m_ShopSection = shopSection }, true, false);
				break;
		}
	}
}
