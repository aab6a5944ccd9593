/*
 * Three MonoBehaviour views bind item data to their widgets. The city and mine views set a
 * localized name and turn on at most one of their image objects, matched by GameObject name,
 * falling back to the first object when no name matches. The mine view also shows a texture looked
 * up through a mapper. The purchase view styles its button depending on whether the item is gold,
 * and passes clicks on to listeners through an event.
 */
using System.Linq;
using UnityEngine;

public class UIZoneCityItem : MonoBehaviour
{
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private GameObject[] m_ImageObjects;

	/// <summary>
	/// A null item leaves the label and images as they were. The image is picked by the item id's
	/// string form, so id 5 selects the object named "5".
	/// </summary>
	public void Bind(CityItem item)
	{
		if(item != null)
		{
			m_NameLabel.text = LocMan.GetStr(item.m_itemNameKey);

			var imageName = item.m_itemId.ToString();

			var enabledGameObject = m_ImageObjects.FirstOrDefault(arg => arg.name == imageName);

			// Если для id нет картинки, то положит дефолтную.
			if(enabledGameObject == null)
				enabledGameObject = m_ImageObjects.FirstOrDefault();

			// Every other image is turned off, so at most one stays visible. With an empty array,
			// none is active.
			foreach(var gameObject in m_ImageObjects)
				gameObject.SetActive(gameObject == enabledGameObject);
		}
	}
}

public class UIZoneMineItem : MonoBehaviour
{
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private GameObject[] m_ImageObjects;

	[SerializeField] private UITexturePlus m_QuarterTexture;
	[SerializeField] private IdToBuildingTextureMapper m_Mapper;

	[SerializeField] private bool  m_EnableLabel = true;
	/// <summary>
	/// The setter applies the visibility at once. Each Bind also applies it again, so the setting
	/// survives rebinding.
	/// </summary>
	public bool EnableLabel { 
		get => m_EnableLabel; 
		set { m_EnableLabel = value;  if ( m_NameLabel ) m_NameLabel.gameObject.SetActive(EnableLabel); } 
	}

	/// <summary>
	/// The texture is cleared first, so a null item leaves it blank. The "quarter" image is always
	/// chosen, and the texture name comes from the mapper using the resolved id.
	/// </summary>
	public void Bind(QuarterItem item)
	{
		if(m_QuarterTexture != null)
			m_QuarterTexture.TextureName = string.Empty;

		if(item != null)
		{	
			if (m_NameLabel) m_NameLabel.gameObject.SetActive(EnableLabel);
			if (m_NameLabel) m_NameLabel.text = LocMan.GetStr(item.m_itemNameKey);

			var imageName = "quarter";

			// The mapper is given this resolved id, not the raw item id.
			int id = ImageManager.Instance.ResolveId(item.m_itemId);

			var enabledGameObject = m_ImageObjects.FirstOrDefault(arg => arg.name == imageName);

			// Если для id нет картинки, то положит дефолтную.
			if(enabledGameObject == null)
				enabledGameObject = m_ImageObjects.FirstOrDefault();

			foreach(var gameObject in m_ImageObjects)
				gameObject.SetActive(gameObject == enabledGameObject);

			var textureName = m_Mapper.GetTextureNameByItemId(id);

			if(m_QuarterTexture != null)
				m_QuarterTexture.TextureName = textureName;
		}
	}

	/// <summary>
	/// The texture is cleared but never set here, so it stays blank for mines.
	/// </summary>
	public void Bind(MineItem item)
	{
		if(this.m_QuarterTexture != null)
			m_QuarterTexture.TextureName = string.Empty;

		if(item != null)
		{
			if (m_NameLabel) m_NameLabel.gameObject.SetActive(EnableLabel);
			if (m_NameLabel) m_NameLabel.text = LocMan.GetStr(item.m_itemNameKey);

			string imageName;

			ContractItem contractItem;

			// Only the first contract id is checked.
			if(item.m_contractIds != null && item.m_contractIds.Length > 0)
				contractItem = PrefabData<ItemManager>.Instance.GetItem(item.m_contractIds[0]) as ContractItem;
			else
				contractItem = null;

			// Water transport takes priority over the resource-based choice. Resource ids not in
			// the list fall back to "land_coal".
			if(contractItem != null && contractItem.m_transportType == (int)TransportType.Water)
				imageName = "water_mine";
			else if(item.m_resourceItemId == 99)//уголь
				imageName = "land_coal";
			else if(item.m_resourceItemId == 100)//товары
				imageName = "land_goods";
			else if(item.m_resourceItemId == 76)
				imageName = "land_iron";
			else if(item.m_resourceItemId == 701)
				imageName = "land_silver";
			else if(item.m_resourceItemId == 75)
				imageName = "land_stone";
			else if(item.m_resourceItemId == 702)
				imageName = "land_wood";
            else if (item.m_resourceItemId == 1731 )//титан
                imageName = "land_titan";
            else if ( item.m_resourceItemId == 1729 )// глина
                imageName = "land_clay";
			else
                imageName = "land_coal";

			// This replaces the label text set above with the resource item's name when that item
			// exists.
			BaseItem baseItem = PrefabData<ItemManager>.Instance.GetItem(item.m_resourceItemId);
			if(baseItem != null)
			{
				if(m_NameLabel!= null)
					m_NameLabel.text = LocMan.GetStr(baseItem.m_itemNameKey);
			}
			else
			{
				if(m_NameLabel != null)
					m_NameLabel.text = LocMan.GetStr(item.m_itemNameKey);
			}

			var enabledGameObject = m_ImageObjects.FirstOrDefault(arg => arg.name == imageName);

			// Если для id нет картинки, то положит дефолтную.
			if(enabledGameObject == null)
				enabledGameObject = m_ImageObjects.FirstOrDefault();

			foreach(var gameObject in m_ImageObjects)
				gameObject.SetActive(gameObject == enabledGameObject);
		}
	}
}

public class UIZonePurchaseItem : MonoBehaviour
{
	[SerializeField] private UIResourceItem m_ResourseItem;
	[SerializeField] private UIBaseButton m_PurchaseButton;
	[SerializeField] private UISprite m_ButtonBackgroundSprite;

	public event System.Action<UIZonePurchaseItem> PurchaseButtonClicked;

	private void Start()
	{
		this.m_PurchaseButton.OnButtonClick += OnPurchaseButtonClicked;
	}

	/// <summary>
	/// Gold turns off the lack indicator and uses the gold sprite. Any other id turns the indicator
	/// on and uses the blue sprite. Init runs after these settings.
	/// </summary>
	public void Refresh(int itemId, int amount)
	{
		if(itemId == UIResourceItem.GOLD)
		{
			m_ResourseItem.EnableLack = false;
			this.m_ButtonBackgroundSprite.spriteName = "gold_button";
		}
		else
		{
			m_ResourseItem.EnableLack = true;
			this.m_ButtonBackgroundSprite.spriteName = "blue_button";
		}

		m_ResourseItem.Init(itemId, amount, true);
	}

	/// <summary>
	/// The event passes this instance, so one handler can serve many items.
	/// </summary>
	private void OnPurchaseButtonClicked(UIBaseControl sender)
	{
		if(PurchaseButtonClicked != null)
			this.PurchaseButtonClicked(this);
	}

	public UIBaseButton GetPurchaseButton()
	{
		return m_PurchaseButton;
	}
}
