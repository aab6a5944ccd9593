/*
 * Pools WaterCircle copies of a template, built by Init(count), and calls Reinit on each one
 * pushed back.
 */
using System.Collections.Generic;
using UnityEngine;
public class WaterCirclePool : GameObjectPool<WaterCircle>
{
	public WaterCirclePool(WaterCircle obj, int count)
	{
		if (count <= 0)
		{
			return;
		}
		m_baseObj = obj;
		m_ObjectPool = new List<WaterCircle>();
		Init(count);
	}

	protected override void OnPush(WaterCircle obj)
	{
		obj.Reinit();
	}
}
