using UnityEngine;

/// <summary>
/// Класс списка контрактов
/// </summary>
public class UIContractList : MonoBehaviour
{
	/// <summary>
	/// Очищает список контрактов
	/// </summary>
	public void ClearContractList()
	{
		// Destroys every child of this transform, which includes all the list items.
		Drameren.Tools.DestroyAllChildren(transform);
	}

	[SerializeField]
	private UIContractListItem m_contractItemPrefab;
    
	/// <summary>
	/// Выбранный элемент списка
	/// </summary>
	public UIContractListItem m_selectedItem;

	/// <summary>
	/// Called through SendMessage("SelectItem") from UIContractListItem, so the name must not
	/// change. It deselects the previous item only. The sender has already marked itself selected,
	/// and re-selecting the same item keeps it selected.
	/// </summary>
	private void SelectItem(GameObject obj)
	{
		var component = obj.GetComponent<UIContractListItem>();
		if (component != null)
		{
			if (m_selectedItem != null && m_selectedItem != component)
			{
				m_selectedItem.m_isSelected = false;
			}

			m_selectedItem = component;
		}
	}

}
