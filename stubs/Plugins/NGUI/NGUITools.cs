// Stand-in for NGUI (not rebuilt): helpers on game objects.
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
	}

	// The nearest component of type T on the object or its parents.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static string GetHierarchy(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	public static Color ApplyPMA(Color c)
	{
		return new Color(c.r * c.a, c.g * c.a, c.b * c.a, c.a);
	}

	// Widgets redraw when their parent changes; drawing is blank.
	public static void MarkParentAsChanged(GameObject go) { }
}
