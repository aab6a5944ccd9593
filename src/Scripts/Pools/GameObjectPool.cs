using System.Collections.Generic;
using UnityEngine;

/// Copies of a prefab component kept inactive for reuse.
public class GameObjectPool<T> where T : Component
{
	protected T m_baseObj;
	protected List<T> m_ObjectPool;

	protected GameObjectPool()
	{
	}

	public GameObjectPool(T obj, int count)
	{
		m_baseObj = obj;
		m_ObjectPool = new List<T>();
		Init(count);
	}

	protected void Init(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			T obj = Create();
			obj.gameObject.SetActive(false);
			m_ObjectPool.Add(obj);
		}
	}

	public T Pull()
	{
		T obj;
		if (m_ObjectPool.Count > 0)
		{
			obj = m_ObjectPool[m_ObjectPool.Count - 1];
			m_ObjectPool.RemoveAt(m_ObjectPool.Count - 1);
		}
		else
		{
			obj = Create();
		}
		obj.gameObject.SetActive(true);
		return obj;
	}

	public void Push(T obj)
	{
		if (obj == null)
		{
			return;
		}
		OnPush(obj);
		obj.gameObject.SetActive(false);
		m_ObjectPool.Add(obj);
	}

	protected virtual void OnPush(T obj)
	{
	}

	private T Create()
	{
		return ((GameObject)Object.Instantiate(m_baseObj.gameObject)).GetComponent<T>();
	}
}
