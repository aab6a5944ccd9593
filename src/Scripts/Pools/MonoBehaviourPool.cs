using System.Collections.Generic;
using UnityEngine;

/// Copies of a prefab (by resource path) under a parent, reused; PoolObjects are the copies back in the pool (not in use).
public class MonoBehaviourPool
{
	private GameObject m_Prefab;
	private Transform m_Parent;
	private bool m_ToggleActive;
	private Stack<GameObject> m_Free = new Stack<GameObject>();

	/// toggleActive: Pop activates and Push deactivates the objects.
	public MonoBehaviourPool(string prefabPath, Transform parent, bool toggleActive)
	{
		m_Prefab = DynamicContentProvider.Load(prefabPath) as GameObject;
		m_Parent = parent;
		m_ToggleActive = toggleActive;
	}

	public IEnumerable<GameObject> PoolObjects
	{
		get { return m_Free; }
	}

	public GameObject Pop()
	{
		GameObject obj;
		if (m_Free.Count > 0)
		{
			obj = m_Free.Pop();
		}
		else
		{
			obj = (GameObject)Object.Instantiate(m_Prefab);
			obj.transform.parent = m_Parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
		}
		if (m_ToggleActive)
		{
			obj.SetActive(true);
		}
		return obj;
	}

	public void Push(GameObject obj)
	{
		if (obj == null || m_Free.Contains(obj))
		{
			return;
		}
		if (m_ToggleActive)
		{
			obj.SetActive(false);
		}
		m_Free.Push(obj);
	}
}
