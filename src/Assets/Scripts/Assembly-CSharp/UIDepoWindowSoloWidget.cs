using System.Linq;
using Drameren;
using UnityEngine;

// The depot's plain list for the sections without engines: wagons, administrators and recipe ingredients.
public class UIDepoWindowSoloWidget : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private GameObject m_RepairableItemPrefab;
	[SerializeField] private GameObject m_InventoryItemPrefab;
	[SerializeField] private GameObject m_RecipeIngredientPrefab;

	private DepoSection m_Section = DepoSection.Train;

	public void SetDepoSection(DepoSection section)
	{
		m_Section = section;
		Refresh(true);
	}

	public void Refresh(bool repositionPanel = true)
	{
		bool solo = m_Section == DepoSection.Wagon || m_Section == DepoSection.Administrator || m_Section == DepoSection.RecipeIngredients;
		gameObject.SetActive(solo);
		Tools.DestroyAllChildren(m_Grid.transform);
		if (m_Section == DepoSection.Wagon)
		{
			foreach (TransportWagon wagon in TransportManager.Instance.Wagons)
			{
				Tools.Instantiate(m_RepairableItemPrefab, m_Grid.gameObject).GetComponent<UIRepairableItem>().Init(wagon, false, true);
			}
		}
		else if (m_Section == DepoSection.Administrator)
		{
			foreach (AdministratorItem item in ItemManager.Instance.GetItems<AdministratorItem>(true))
			{
				InventorySlot slot = InventoryManager.Instance.GetSlot(item.m_itemId);
				if (slot != null && slot.Amount > 0)
				{
					Tools.Instantiate(m_InventoryItemPrefab, m_Grid.gameObject).GetComponent<UIInventoryItem>().Init(slot);
				}
			}
		}
		else if (m_Section == DepoSection.RecipeIngredients)
		{
			foreach (RecipeIngredientItem item in ItemManager.Instance.GetItems<RecipeIngredientItem>(true))
			{
				Tools.Instantiate(m_RecipeIngredientPrefab, m_Grid.gameObject).GetComponent<UIDepoWindowRecipeIngredientItem>().Data = item;
			}
		}
		if (repositionPanel)
		{
			m_Grid.repositionNow = true;
		}
	}
}
