/*
 * Hands out QuarterView instances by item id, with one pool per id built from a prefab loaded from
 * a six-digit, zero-padded path. Ids with no loadable prefab share a pool made from the base
 * quarter prefab. Pull records which pool each instance came from so that Push can return it
 * there. A view that Pull never recorded is destroyed instead of pooled.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuarterViewPool
{
	#region PRIVATE PROPERTIES

	private Dictionary<int, GameObjectPool<QuarterView>> m_Pools;
	private GameObjectPool<QuarterView> m_BasePool;
	private Dictionary<QuarterView, GameObjectPool<QuarterView>> m_InstancePoolLookup;
	#endregion

	#region PUBLIC METHODS

	public QuarterViewPool()
	{
		GameObject baseQuarterGameObject = DynamicContentProvider.Load("Prefabs/Quarters/BaseQuarter") as GameObject;
		QuarterView baseQuarterView = baseQuarterGameObject.GetComponent<QuarterView>();
		m_BasePool = new GameObjectPool<QuarterView>(baseQuarterView, 1);

		m_Pools = new Dictionary<int, GameObjectPool<QuarterView>>();
		m_InstancePoolLookup = new Dictionary<QuarterView, GameObjectPool<QuarterView>>(64);
	}

	public QuarterView Pull(int itemId)
	{
		GameObjectPool<QuarterView> pool;

		// A null entry in the cache counts as missing, so the prefab load is tried again for that
		// id.
		if (!m_Pools.TryGetValue(itemId, out pool) || pool == null)
		{
			// D6 pads the id with zeros to six digits, so id 42 loads "Prefabs/Quarters/000042".
			GameObject gameObject = DynamicContentProvider.Load("Prefabs/Quarters/" + string.Format("{0:D6}", itemId)) as GameObject;

			if (gameObject == null)
			{
				// The shared base pool is cached under this id, so later pulls for the same id
				// skip the failed load.
				pool = m_BasePool;
			}
			else
			{
				QuarterView quarterView = gameObject.GetComponent<QuarterView>();
				pool = new GameObjectPool<QuarterView>(quarterView, 1);
			}

			m_Pools[itemId] = pool;
		}

		QuarterView quarterView2 = pool.Pull();
		// The indexer overwrites any earlier entry, so a re-pulled instance maps to the pool it
		// last came from.
		m_InstancePoolLookup[quarterView2] = pool;
		return quarterView2;
	}

	public void Push(QuarterView quarterView)
	{
		if (quarterView == null)
		{
			return;
		}

		quarterView.Disable();

		GameObjectPool<QuarterView> pool;

		if (m_InstancePoolLookup.TryGetValue(quarterView, out pool))
		{
			pool.Push(quarterView);
		}
		else
		{
			Object.Destroy(quarterView.gameObject);
		}
	}

	#endregion
}
