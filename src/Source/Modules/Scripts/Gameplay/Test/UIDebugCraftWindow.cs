/*
 * Debug window drawn with Unity's immediate-mode GUI for testing recipes. OnOpened snapshots every
 * recipe item and the inventory slot of each recipe ingredient. Each OnGUI pass offers a button
 * that adds 1000 to every ingredient slot and lists the ingredient amounts. It then rechecks every
 * recipe through the craft controller and draws each recipe's start price with a button labelled
 * with its error code or "Start crafting". Pressing that button crafts once and rechecks
 * immediately.
 */
using Drameren;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIDebugCraftWindow : UIBaseWindow
{
	/// <summary>
	/// Pairs a recipe with the error from its latest check; null means the check set no error.
	/// </summary>
	private class CraftInfo
	{
		public RecipeItem m_RecipeItem;

		public GameError m_Error;
	}

	private List<CraftInfo> m_CraftItems = new List<CraftInfo>();

	/// <summary>
	/// Reused for every recipe; setting Length to 0 clears it, so no new builder is made on each
	/// draw.
	/// </summary>
	private StringBuilder m_StringBuilder = new StringBuilder(256);

	private List<InventorySlot> m_IngredientSlots = new List<InventorySlot>();

	/// <summary>
	/// Button size is one-eighth of the screen width by one-sixteenth of its height, read when the
	/// window object is created; e.g. 1920x1080 gives 240 by 67 after integer division.
	/// </summary>
	private GUILayoutOption[] m_LayoutOptions = new GUILayoutOption[2]
	{
		GUILayout.Width(Screen.width / 8),
		GUILayout.Height(Screen.height / 16)
	};

	protected override void OnOpened(object context)
	{
		base.OnOpened(context);
        m_CraftItems = PrefabData<ItemManager>.Instance.GetItems<RecipeItem>().Select((RecipeItem arg) => new CraftInfo
        {
            m_RecipeItem = arg
        }).ToList();
        m_IngredientSlots = PrefabData<ItemManager>.Instance.GetItems<RecipeIngredientItem>().Select((RecipeIngredientItem arg) => InventoryManager.Instance.GetSlot(arg.m_itemId)).ToList();
	}

	private void OnGUI()
	{
		GUILayout.Label(string.Format("DEBUG CRAFT WINDOW"));
		if (GUILayout.Button("Close", m_LayoutOptions))
		{
			Close();
		}
		GUILayout.Label(string.Empty);
		if (GUILayout.Button("Add Ingredients +1000", m_LayoutOptions))
		{
			foreach (InventorySlot ingredientSlot in m_IngredientSlots)
			{
				ingredientSlot.AddItems(1000, true);
			}
		}
		foreach (InventorySlot ingredientSlot2 in m_IngredientSlots)
		{
			GUILayout.Label($"{ingredientSlot2.Item.m_itemId}({ingredientSlot2.Item.m_itemDev2DevKey}): {ingredientSlot2.Amount}");
		}
		// Errors are recomputed on every GUI event, so the labels follow inventory changes such as
		// those from the +1000 button.
		RefreshErrors();
		foreach (CraftInfo craftItem in m_CraftItems)
		{
			GUILayout.Label(string.Format(string.Empty));
			DrawCraftItem(craftItem);
		}
	}

	private void DrawCraftItem(CraftInfo info)
	{
		RecipeItem recipeItem = info.m_RecipeItem;
		m_StringBuilder.Length = 0;
		m_StringBuilder.Append("RecipeItem\n");
		m_StringBuilder.AppendFormat("- item_id:{0}\n", recipeItem.m_itemId);
		m_StringBuilder.Append("Start price\n");
		// Silver and gold are listed only when they are positive.
		if (recipeItem.m_StartPriceSilver > 0)
		{
			m_StringBuilder.AppendFormat("- silver:{0}\n", recipeItem.m_StartPriceSilver);
		}
		if (recipeItem.m_StartPriceGold > 0)
		{
			m_StringBuilder.AppendFormat("- gold:{0}\n", recipeItem.m_StartPriceGold);
		}
		foreach (ItemPrice startPriceItem in recipeItem.m_StartPriceItems)
		{
			m_StringBuilder.AppendFormat("- item_id:{0} amount:{1}\n", startPriceItem.m_ItemId, startPriceItem.m_Amount);
		}
		GUI.contentColor = Color.white;
		GUILayout.Label(m_StringBuilder.ToString());
		string arg;
		if (info.m_Error != null)
		{
			GUI.contentColor = Color.red;
			arg = info.m_Error.Code.ToString();
		}
		else
		{
			GUI.contentColor = Color.white;
			arg = "Start crafting";
		}
		// The button is drawn in both states, so clicking while an error shows still calls
		// StartCrafting, which then logs the failure.
		if (GUILayout.Button(string.Format(arg)))
		{
			StartCrafting(recipeItem);
			RefreshErrors();
		}
	}

	private void RefreshErrors()
	{
		foreach (CraftInfo craftItem in m_CraftItems)
		{
			// A fresh OptionalOut for each check keeps Value limited to this recipe's result.
			OptionalOut<GameError> optionalOut = new OptionalOut<GameError>();
			GameManager.Instance.CraftController.CheckCraftRecipe(craftItem.m_RecipeItem, 1, optionalOut);
			craftItem.m_Error = optionalOut.Value;
		}
	}

	private void StartCrafting(RecipeItem recipeItem)
	{
		OptionalOut<GameError> optionalOut = new OptionalOut<GameError>();
		// Crafts one unit; a null result is treated as failure, and the error is read from
		// optionalOut.
		CraftResult craftResult = GameManager.Instance.CraftController.CraftRecipe(recipeItem, 1, optionalOut);
		if (craftResult != null)
		{
			Debug.Log(string.Format("Craft succeeded. result={0}", craftResult));
		}
		else
		{
			Debug.LogError(string.Format("Craft failed. error={0}", optionalOut.Value));
		}
	}
}
