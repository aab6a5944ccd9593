/*
 * Displays one recipe ingredient as an item panel: its icon, its name, how many the player owns,
 * and a "show" button. OnInitialize strips the shared panel down to these parts and hooks up the
 * button and tooltip. Each time the data changes, OnDataChanging detaches from the old inventory
 * slot and OnDataChanged attaches to the new one, so the amount label follows inventory changes.
 * The button opens the craft window focused on a recipe that contains the item, and otherwise asks
 * Guide to locate the item.
 */
using Dependencies.Logger;
using UnityEngine;

public class UIDepoWindowRecipeIngredientItem : UIDataWidget<RecipeIngredientItem>
{
	private static readonly Color OPAQUE_COLOR = new Color(1f, 1f, 1f, 1f);
	/// <summary>
	/// Alpha 0.4 dims the icon when the player owns none of the item.
	/// </summary>
	private static readonly Color SEMITRANSPARENT_COLOR = new Color(1f, 1f, 1f, 0.4f);

	public UIItemPanelView PanelView { get; private set; }
	public InventorySlot InventorySlot { get; private set; }

	protected override void OnInitialize()
	{
		base.OnInitialize();

		// Requires a UIItemPanelView on the same GameObject; every later step dereferences
		// PanelView.
		PanelView = GetComponent<UIItemPanelView>();
		PanelView.m_ContractInfo.gameObject.SetActive(false);
		PanelView.m_DefaultBackground.SetActive(true);
		PanelView.m_GoldBackground.SetActive(false);
		PanelView.m_ExistingAmountLabel.text = string.Empty;
		PanelView.m_ExploitableBadgeObject.SetActive(false);
		PanelView.m_ExploitableMessageObject.SetActive(false);
		PanelView.m_HighlightObject.gameObject.SetActive(false);
		PanelView.m_IconBackground.SetActive(true);
		PanelView.m_InfoButton.gameObject.SetActive(false);
		PanelView.m_InfoPanel.gameObject.SetActive(false);
		PanelView.m_itemImageGoods.gameObject.SetActive(true);
		PanelView.m_itemImageTransport.gameObject.SetActive(false);
		PanelView.m_ItemNameLabel.text = string.Empty;
		PanelView.m_MainButton.gameObject.SetActive(false);
		PanelView.m_RatingObject.gameObject.SetActive(false);
		PanelView.m_RentLabel.SetActive(false);
		PanelView.m_RepairPanel.SetActive(false);
		PanelView.m_SpecialButton.gameObject.SetActive(false);
		PanelView.m_TopCableFix.SetActive(false);
		PanelView.m_WaningMessageObject.SetActive(false);
		PanelView.SetMainContentOffset(default(Vector3));
		if (PanelView.DurabilityBar != null)
		{
			PanelView.DurabilityBar.gameObject.SetActive(false);
		}

		PanelView.OnMainButtonClick += OnMainButtonClicked;
		PanelView.OnTooltip += OnTooltip;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unity's bool conversion is false for a destroyed component as well as for null, so
		// unsubscribing is skipped when the panel is already gone.
		if(PanelView)
		{
			PanelView.OnMainButtonClick -= OnMainButtonClicked;
			PanelView.OnTooltip -= OnTooltip;
		}
	}
	protected override void OnDataChanging()
	{
		base.OnDataChanging();
		// Detaching before the data is swapped stops the previous slot's amount changes from
		// redrawing this widget.
		if(InventorySlot != null)
		{
			InventorySlot.OnAmountChange -= OnItemAmountChanged;
		}
	}
	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		if (Data != null)
		{
			InventorySlot = InventoryManager.Instance.GetSlot(Data.m_itemId);
			// If no slot is found for the item, RefreshAmount leaves the amount label blank and
			// the icon opaque.
			if(InventorySlot != null)
			{
				InventorySlot.OnAmountChange += OnItemAmountChanged;
			}
		}
		Refresh();
		RefreshAmount();
	}
	private void Refresh()
	{
		if (Data != null)
		{
			PanelView.m_itemImageGoods.TextureId = Data.m_itemId;
			PanelView.m_ItemNameLabel.text = LocMan.GetStr(Data.m_itemNameKey);
			PanelView.m_MainButton.gameObject.SetActive(true);
			PanelView.m_MainButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr("show_btn")));
		}
		else
		{
			PanelView.m_itemImageGoods.TextureId = 0;
			PanelView.m_ItemNameLabel.text = string.Empty;
			PanelView.m_MainButton.gameObject.SetActive(false);
			PanelView.m_MainButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, string.Empty));
		}
	}
	private void RefreshAmount()
	{
		if (InventorySlot != null)
		{
			PanelView.m_ExistingAmountLabel.text = LocMan.GetStrFormat("existing_item_amount_label", InventorySlot.Amount);
			// For example, an amount of 0 gives the semi-transparent icon, and an amount of 1 or
			// more gives the opaque one.
			PanelView.m_itemImageGoods.color = (InventorySlot.Amount > 0) ? OPAQUE_COLOR : SEMITRANSPARENT_COLOR;
		}
		else
		{
			PanelView.m_ExistingAmountLabel.text = string.Empty;
			PanelView.m_itemImageGoods.color = OPAQUE_COLOR;
		}
	}
	private void OnItemAmountChanged(InventorySlot sender)
	{
		RefreshAmount();
	}
	private void OnMainButtonClicked(UIItemPanelView sender)
	{
		if (Data != null)
		{
			// The focus id is the recipe's own id, not the ingredient's, so the craft window opens
			// on the recipe that uses this item.
			var recipeForItem = FindRecipeForItem(Data.m_itemId);
			if (recipeForItem != null)
			{
				var contextData = new UICraftWindow.ContextData();
				contextData.m_FocusItemId = recipeForItem.m_itemId;
				WindowsManager.Instance.OpenWindow("UICraftWindow", contextData, true, false);
			}
			else
			{
				Guide.FindItem(Data.m_itemId, null);
			}
		}
	}
	private void OnTooltip(UIItemPanelView sender, bool showFlag)
	{
		UITooltipCamera tooltipCamera = GUIManager.Instance.TooltipCamera;
		if (tooltipCamera != null)
		{
			if (showFlag)
			{
				if (Data != null)
				{
					tooltipCamera.ShowTooltipWithText(LocMan.GetStr(Data.m_itemDescriptionKey));
				}
			}
			else
			{
				tooltipCamera.HideTooltipWithText();
			}
		}
	}
	/// <summary>
	/// Scans the recipes linearly and returns the first whose ContainsItem is true, so the order of
	/// GetItems decides which recipe is chosen when several contain the item.
	/// </summary>
	private RecipeItem FindRecipeForItem(int itemId)
	{
		foreach (var recipeItem in PrefabData<ItemManager>.Instance.GetItems<RecipeItem>(false))
		{
			if (recipeItem.ContainsItem(itemId))
			{
				return recipeItem;
			}
		}
		return null;
	}
}
