using System;
using UnityEngine;

/// A reward that is emitted on the map and given to the player when collected.
public abstract class Drop
{
	private bool m_Done;

	public event Action<Drop> Collected;

	public event Action<Drop> Discarded;

	protected Drop(int amount)
	{
		Amount = amount;
	}

	public int Amount { get; private set; }

	public virtual bool IsCollectPointInWorldSpace
	{
		get { return false; }
	}

	public virtual Vector3 CollectPointInWorldSpace
	{
		get { return Vector3.zero; }
	}

	public abstract int GetTextureId();

	public abstract string GetLocalizationKey();

	public abstract string GetCollectionPointId();

	/// Gives the drop to the player once.
	public void Collect()
	{
		if (m_Done)
		{
			return;
		}
		m_Done = true;
		if (Amount > 0)
		{
			Apply();
		}
		if (Collected != null)
		{
			Collected(this);
		}
	}

	public void Discard()
	{
		if (m_Done)
		{
			return;
		}
		m_Done = true;
		if (Discarded != null)
		{
			Discarded(this);
		}
	}

	/// A copy of this drop holding the given amount (for splitting a drop into parts).
	public Drop CreatePart(int amount)
	{
		var part = (Drop)MemberwiseClone();
		part.Amount = amount;
		part.Collected = null;
		part.Discarded = null;
		return part;
	}

	protected abstract void Apply();
}
