using System.Collections.Generic;
using UnityEngine;

/// Emits drops on the map (as UIDropView), keeps the ones not yet collected and collects them on demand.
public class DropManager : BaseManager
{
	private const float EMIT_SCATTER = 60f;
	private const float EMIT_DELAY_STEP = 0.1f;

	private List<Drop> m_DropRegistry = new List<Drop>();
	private List<UIDropView> m_DropViews = new List<UIDropView>();
	private bool m_AutocollectEnabled = true;

	public static DropManager Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<DropManager>() : null; }
	}

	public IEnumerable<Drop> DropRegistry
	{
		get { return m_DropRegistry; }
	}

	public bool AutocollectEnabled
	{
		get { return m_AutocollectEnabled; }
		set { m_AutocollectEnabled = value; }
	}

	public void EmitDrop(Vector3 position, Drop drop)
	{
		EmitDrop(position, position, new List<Drop> { drop }, 0);
	}

	public void EmitDrop(Vector3 position, List<Drop> drops)
	{
		EmitDrop(position, position, drops, 0);
	}

	/// Emits the drops from startPosition to land around targetPosition; with partDivisor > 1 each drop
	/// is split into up to that many parts.
	public void EmitDrop(Vector3 startPosition, Vector3 targetPosition, List<Drop> drops, int partDivisor = 0)
	{
		var parts = new List<Drop>();
		foreach (Drop drop in drops)
		{
			if (drop == null || drop.Amount <= 0)
			{
				continue;
			}
			int count = partDivisor > 1 ? Mathf.Min(partDivisor, drop.Amount) : 1;
			int left = drop.Amount;
			for (int i = count; i > 0; --i)
			{
				int amount = left / i;
				left -= amount;
				parts.Add(count == 1 ? drop : drop.CreatePart(amount));
			}
		}
		for (int i = 0; i < parts.Count; ++i)
		{
			Drop drop = parts[i];
			m_DropRegistry.Add(drop);
			drop.Collected += UnregisterDrop;
			drop.Discarded += UnregisterDrop;

			UIDropView view = UIDropView.Create();
			if (view == null)
			{
				continue;
			}
			Vector2 scatter = new Vector2(Random.Range(-EMIT_SCATTER, EMIT_SCATTER), Random.Range(-EMIT_SCATTER, EMIT_SCATTER));
			view.Bind(drop);
			view.Emit(startPosition, (Vector2)(targetPosition - startPosition) + scatter, i * EMIT_DELAY_STEP);
		}
	}

	/// Gives the player every drop that is still lying on the map.
	public void CollectRegisteredDrop()
	{
		foreach (Drop drop in m_DropRegistry.ToArray())
		{
			drop.Collect();
		}
	}

	public void RegisterDropView(UIDropView view)
	{
		if (!m_DropViews.Contains(view))
		{
			m_DropViews.Add(view);
		}
	}

	public void UnregisterDropView(UIDropView view)
	{
		m_DropViews.Remove(view);
	}

	private void UnregisterDrop(Drop drop)
	{
		drop.Collected -= UnregisterDrop;
		drop.Discarded -= UnregisterDrop;
		m_DropRegistry.Remove(drop);
	}
}
