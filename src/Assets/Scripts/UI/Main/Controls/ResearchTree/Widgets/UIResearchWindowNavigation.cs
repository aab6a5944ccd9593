/*
 * Shows a strip of research slots. The layout collects its child item widgets once at
 * initialization, orders them by GameObject name and listens to each one's clicks. Whenever the
 * layout receives a list of tree nodes, it clears every slot and then fills slots by position with
 * the research found for each node id. Each item draws its research's texture, dims it unless the
 * research is both researched and unlocked, and picks a gold or blue background by research type.
 * A click goes from the item to the layout's ResearchSelect event, which carries the slot's
 * research.
 */
using Drameren;
using System;
using System.Collections.Generic;

public class UIResearchWindowNavigationItem : UIDataWidget<Research>
{
	#region Constants

	/// <summary>
	/// Gold is used for the RegularGold and SpecialGold research types, and blue for every other
	/// type.
	/// </summary>
	private const string GOLD_SPRITE = "nav_slot_gold";
	private const string BLUE_SPRITE = "nav_slot_blue";

	private static readonly UnityEngine.Color OPAQUE_COLOR = new UnityEngine.Color(1f, 1f, 1f, 1f);
	/// <summary>
	/// An alpha of 0.45 dims the icon of any research that is not both researched and unlocked.
	/// </summary>
	private static readonly UnityEngine.Color SEMITRANSPARENT_COLOR = new UnityEngine.Color(1f, 1f, 1f, 0.45f);

	#endregion

	#region Components

	[UnityEngine.SerializeField]
	private UIBaseImage m_MainImage;

	[UnityEngine.SerializeField]
	private UISprite m_BackgroundSprite;

	[UnityEngine.SerializeField]
	private UIBaseButton m_SelectButton;

	#endregion

	#region Events

	/// <summary>
	/// Raised with this item as its argument. The layout subscribes to it in its own OnInitialize.
	/// </summary>
	public event Action<UIResearchWindowNavigationItem> SelectButtonClick;

	#endregion

	#region Properties

	public UIBaseImage MainImage
	{
		get
		{
			return m_MainImage;
		}
	}

	public UISprite BackgroundSprite
	{
		get
		{
			return m_BackgroundSprite;
		}
	}

	public UIBaseButton SelectButton
	{ 
		get
		{
			return m_SelectButton;
		}
	}

	#endregion

	#region Callbacks

	protected override void OnInitialize()
	{
		base.OnInitialize();

		SelectButton.OnButtonClick += OnSelectButtonClicked;
	}

	protected override void OnDataChanged()
	{
		base.OnDataChanged();

		// Redraws the slot through Refresh after each data change.
		Refresh();
	}

	#endregion

	#region Logic

	private void Refresh()
	{
		// With null data the texture id is set to 0, but the colour and background stay as they
		// were for the previous research.
		if (Data != null)
		{
			MainImage.TextureId = Data.Item.m_itemId;

			// Full opacity needs both checks. A researched item whose CheckUnlock(null) fails
			// still shows at 0.45 alpha.
			if (Data.State == ResearchState.Researched && Data.Item.CheckUnlock(null))
				MainImage.Color = OPAQUE_COLOR;
			else
				MainImage.Color = SEMITRANSPARENT_COLOR;

			if (Data.Item.m_ResearchType == ResearchType.RegularGold || Data.Item.m_ResearchType == ResearchType.SpecialGold)
				BackgroundSprite.spriteName = GOLD_SPRITE;
			else
				BackgroundSprite.spriteName = BLUE_SPRITE;
		}
		else
		{
			MainImage.TextureId = 0;
		}
	}

	private void OnSelectButtonClicked(UIBaseControl sender)
	{
		if (SelectButtonClick != null)
			SelectButtonClick(this);
	}

	#endregion
}

/// <summary>
/// Holds a fixed set of child slots and fills them from a list of layout nodes, one node per slot
/// by index.
/// </summary>
public class UIResearchWindowNavigationLayout : UIDataWidget<List<ResearchTreeLayoutNode>>
{
	#region Настраевымые компоненты и атрибуты

	[UnityEngine.SerializeField]
	private int m_LayoutId;

	[UnityEngine.SerializeField]
	private float m_ContentSize = 200f;

	#endregion

	#region Поля

	private List<UIResearchWindowNavigationItem> m_Widgets = new List<UIResearchWindowNavigationItem>();

	#endregion

	#region События

	public event Action<UIResearchWindowNavigationLayout, Research> ResearchSelect;

	#endregion

	#region Свойства

	public int LayoutId
	{
		get { return m_LayoutId; }
	}

	public float ContentSize
	{
		get { return m_ContentSize; }
	}

	public List<UIResearchWindowNavigationItem> Widgets
	{
		get { return m_Widgets; }
	}

	#endregion

	#region Внутренняя логика и инициализация

	protected override void OnInitialize()
	{
		base.OnInitialize();

		// Widgets are gathered from anywhere below this object and ordered by string comparison of
		// their names. For example, "Item_10" sorts before "Item_2", so node 2 would go to
		// "Item_10".
		Widgets.AddRange(GetComponentsInChildren<UIResearchWindowNavigationItem>());
		Widgets.Sort((x, y) =>
		{
			return x.name.CompareTo(y.name);
		});
		foreach (var item in Widgets)
		{
			item.SelectButtonClick += OnWidgetSelectButtonClicked;
		}
	}

	protected override void OnDataChanged()
	{
		base.OnDataChanged();

		Refresh();
	}

	private void Refresh()
	{
		foreach (var item in Widgets)
		{
			// Clearing first empties any slot past the end of the new list. When Data is null, it
			// empties every slot.
			item.Data = null;
		}

		if (Data != null)
		{
			var researchManager = ResearchManager.Instance;

			for (int widgetIdx = 0; widgetIdx < Widgets.Count; widgetIdx++)
			{
				// Nodes past the widget count are ignored. For example, with 5 widgets and 3
				// nodes, slots 0 to 2 get research and slots 3 and 4 stay empty.
				if (widgetIdx < Data.Count)
				{
					Widgets[widgetIdx].Data = researchManager.FindResearch(Data[widgetIdx].id);
				}
			}
		}
	}

	#endregion

	#region Обработчики событий

	private void OnWidgetSelectButtonClicked(UIResearchWindowNavigationItem sender)
	{
		// Clicks on empty slots raise nothing.
		if (sender.Data != null && ResearchSelect != null)
			ResearchSelect(this, sender.Data);
	}

	#endregion
}
