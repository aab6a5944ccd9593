/*
 * Shows the contents of a MapObjectStorage as a grid of pooled resource items. Bind moves the
 * Change subscription to the new storage and refreshes at once, and each later Change event
 * refreshes again. Refresh builds the list of items to show, and Display grows or shrinks the
 * pooled objects to that count, fills them in order and repositions the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MapObjectSpriteStoragePanel : MonoBehaviour
{
	public const string RESOURCE_ITEM_PATH = "Prefabs/GUI/Windows/GridItems/Resource Item Map Mine";

	private MapObjectStorage m_Storage;
	private MonoBehaviourPool m_ResourceItemPool;

	private List<GameObject> m_ResourceItemObjects = new List<GameObject>();

	private void Awake()
	{
		m_ResourceItemPool = new MonoBehaviourPool(RESOURCE_ITEM_PATH, transform, true);
	}

    public void Bind(MapObjectStorage storage)
	{
        // Unsubscribe from the previous storage first, so it stops refreshing this panel; binding
        // null only detaches.
        if (m_Storage != null)
        {
            m_Storage.Change -= OnMineStorageChanged;
        }

        m_Storage = storage;
        if (m_Storage != null)
        {
            Refresh();

            m_Storage.Change += OnMineStorageChanged;
        }
    }

    private void OnMineStorageChanged(MapObjectStorage sender)
    {
        Refresh();
    }

	public void Refresh()
	{
        // Example: Items {5:3, 7:0} and FixedItemIds {7, 9} give (5,3), (7,0), (9,0); fixed ids
        // always appear, even at zero.
        List<ItemPrice> resources = (from item in m_Storage.Items where item.Value > 0 select new ItemPrice(item.Key, item.Value)).ToList();

        foreach (var itemId in m_Storage.FixedItemIds)
        {
            if (! resources.Any(arg => arg.m_ItemId == itemId))
            {
                resources.Add(new ItemPrice(itemId, 0));
            }
        }

        // Sorting by item id keeps each resource in the same slot from one refresh to the next.
        resources.Sort((i1, i2) => i1.m_ItemId.CompareTo(i2.m_ItemId));

		Display(resources);
	}

	private void Display(List<ItemPrice> resources)
	{
		// Existing objects are reused, and only the difference in count is popped from or pushed
		// to the pool.
		if (resources.Count > m_ResourceItemObjects.Count)
		{
			for (int i = 0, iend = resources.Count - m_ResourceItemObjects.Count; i < iend; i++)
			{
				GameObject newItem = m_ResourceItemPool.Pop();
				UIContractResourceItem uiGridItem = newItem.GetComponent<UIContractResourceItem>();
				Vector3 originalTransform = uiGridItem.ResourceCount.transform.localScale;
				// Only newly popped items get these fixed scales; reused objects keep theirs.
				uiGridItem.ResourceCount.transform.localScale = new Vector3(22, 22, originalTransform.z);
				
				originalTransform = uiGridItem.ResourceIcon.transform.localScale;
				uiGridItem.ResourceIcon.transform.localScale = new Vector3(56, 56, originalTransform.z);
				
				m_ResourceItemObjects.Add(newItem);
			}
		}
		else if (resources.Count < m_ResourceItemObjects.Count)
		{
			for (int i = 0, iend = m_ResourceItemObjects.Count - resources.Count; i < iend; i++)
			{
				// Removing from the end keeps objects 0..n-1 aligned with resources[0..n-1] for
				// the fill loop.
				int index = m_ResourceItemObjects.Count - 1;
				m_ResourceItemPool.Push(m_ResourceItemObjects[index]);
				m_ResourceItemObjects.RemoveAt(index);
			}
		}

		// Заполняем
		for (int i = 0; i < resources.Count; i++)
		{
			UIContractResourceItem item = m_ResourceItemObjects[i].GetComponent<UIContractResourceItem>();
			if (item)
			{
				item.Display(resources[i].m_ItemId, resources[i].m_Amount);
			}
		}

		// Переупорядочиваем расположение
		UICenteredGrid grid = GetComponent<UICenteredGrid>();
		if (grid)
			grid.Reposition();
	}
}
