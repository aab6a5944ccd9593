using UnityEngine;

// Helpers of the game's windows for showing objects and laying out, filling and clearing their children.
public static class UIExtensions
{
	public static void SetActiveAndUpdateWidgets(this GameObject gameObject, bool active)
	{
		gameObject.SetActive(active);
		if (active)
		{
			foreach (UIWidget widget in gameObject.GetComponentsInChildren<UIWidget>())
			{
				widget.MarkAsChanged();
			}
		}
	}

	public static GameObject InstantiateChild(this Transform parent, string prefabPath)
	{
		return parent.InstantiateChild(DynamicContentProvider.Load(prefabPath) as GameObject);
	}

	public static GameObject InstantiateChild(this Transform parent, GameObject prefab)
	{
		return Drameren.Tools.Instantiate(prefab, parent);
	}

	public static UIResourceItem CreateResourceItem(this GameObject parent, string prefabName)
	{
		return Drameren.Tools.CreateResourceItem(parent, prefabName);
	}

	// Puts the (active) children one `interval` after another from the parent's origin, or centred on it.
	public static void ArrangeChildren(this Transform parent, Vector3 interval, bool centered, bool activeOnly = false)
	{
		var children = new System.Collections.Generic.List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (!activeOnly || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		Vector3 start = centered ? -interval * ((children.Count - 1) * 0.5f) : Vector3.zero;
		for (int i = 0; i < children.Count; i++)
		{
			children[i].localPosition = start + interval * i;
		}
	}

	// Cuts a text for a narrow label, marking the cut with an ellipsis.
	public static string Shorten(this string text, int maxLength)
	{
		return text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength - 1) + "\u2026";
	}

	public static void DestroyChildren(this Transform parent)
	{
		Drameren.Tools.DestroyAllChildren(parent);
	}

	public static void DestroyAllChildren(this Transform parent)
	{
		Drameren.Tools.DestroyAllChildren(parent);
	}

	public static void DestroyAllChildren(this GameObject parent)
	{
		Drameren.Tools.DestroyAllChildren(parent);
	}
}
