using System.Collections.Generic;
using UnityEngine;

/// Shared list panels (Prefabs/GUI/Windows/GridItems/<type>) reused by the windows.
public class PanelsPool
{
	public enum PanelTypes
	{
		ShopItem,
		InventoryItem
	}

	private const string PANELS_PATH = "Prefabs/GUI/Windows/GridItems/";

	private Dictionary<PanelTypes, Stack<GameObject>> m_Panels = new Dictionary<PanelTypes, Stack<GameObject>>();

	public GameObject PullPanel(PanelTypes type)
	{
		Stack<GameObject> panels;
		while (m_Panels.TryGetValue(type, out panels) && panels.Count > 0)
		{
			GameObject panel = panels.Pop();
			if (panel != null)
			{
				panel.SetActive(true);
				return panel;
			}
		}
		return (GameObject)Object.Instantiate(DynamicContentProvider.Load(PANELS_PATH + type) as GameObject);
	}

	public void PushPanel(PanelTypes type, GameObject panel)
	{
		if (panel == null)
		{
			return;
		}
		Stack<GameObject> panels;
		if (!m_Panels.TryGetValue(type, out panels))
		{
			m_Panels[type] = panels = new Stack<GameObject>();
		}
		panel.SetActive(false);
		panels.Push(panel);
	}
}
