using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Износ транспорта: урон копится с каждым рейсом; при достижении критического (случайного) порога транспорт ломается.
/// </summary>
public class TransportDamageController
{
	private const string KEY_CURRENT = "current";
	private const string KEY_CRITICAL = "critical";

	private readonly WeightRandom m_Random;
	private int m_CurrentDamage;
	private int m_MaxDamage;
	private bool m_Damageable;

	public TransportDamageController(WeightRandom random)
	{
		m_Random = random;
	}

	public event TransportDamageEventHandler CurrentDamageChangeEvent;
	public event TransportDamageEventHandler MaxDamageChangeEvent;
	public event TransportDamageableEventHandler DamageableChangeEvent;

	public int CurrentDamage { get { return m_CurrentDamage; } }

	public int MaxDamage { get { return m_MaxDamage; } }

	/// <summary>Порог урона, начиная с которого транспорт может сломаться</summary>
	public int CriticalDamage { get; private set; }

	public bool Damageable { get { return m_Damageable; } }

	public void SetMaxDamage(int maxDamage)
	{
		maxDamage = Mathf.Max(0, maxDamage);
		if (m_MaxDamage != maxDamage)
		{
			m_MaxDamage = maxDamage;
			if (MaxDamageChangeEvent != null)
				MaxDamageChangeEvent(this, m_MaxDamage);
			if (CriticalDamage <= 0 || CriticalDamage > m_MaxDamage)
				CriticalDamage = GenerateCriticalDamage();
		}
		if (m_CurrentDamage > m_MaxDamage)
		{
			m_CurrentDamage = m_MaxDamage;
			if (CurrentDamageChangeEvent != null)
				CurrentDamageChangeEvent(this, m_CurrentDamage);
		}
		SetDamageable(m_MaxDamage > 0);
	}

	public void InflictDamage(int amount)
	{
		if (m_Damageable && amount > 0)
			SetCurrentDamage(m_CurrentDamage + amount);
	}

	public void Heal(int amount)
	{
		if (amount > 0)
			SetCurrentDamage(m_CurrentDamage - amount);
	}

	/// <summary>Полное восстановление после ремонта; новый критический порог</summary>
	public void Reset()
	{
		CriticalDamage = GenerateCriticalDamage();
		SetCurrentDamage(0);
	}

	public bool IsCurrentStateCritical()
	{
		return m_Damageable && m_CurrentDamage >= CriticalDamage;
	}

	public Dictionary<string, object> Serialize()
	{
		return new Dictionary<string, object> { { KEY_CURRENT, m_CurrentDamage }, { KEY_CRITICAL, CriticalDamage } };
	}

	public void Deserialize(Dictionary<string, object> data)
	{
		if (data == null)
			return;
		CriticalDamage = data.GetInt(KEY_CRITICAL, CriticalDamage);
		m_CurrentDamage = Mathf.Max(0, data.GetInt(KEY_CURRENT, 0));
	}

	private int GenerateCriticalDamage()
	{
		float value = m_Random != null ? m_Random.NextFloat() : 1f;
		return Mathf.Clamp(Mathf.CeilToInt(m_MaxDamage * value), 1, Mathf.Max(1, m_MaxDamage));
	}

	private void SetCurrentDamage(int damage)
	{
		damage = Mathf.Clamp(damage, 0, m_MaxDamage);
		if (m_CurrentDamage != damage)
		{
			m_CurrentDamage = damage;
			if (CurrentDamageChangeEvent != null)
				CurrentDamageChangeEvent(this, m_CurrentDamage);
		}
	}

	private void SetDamageable(bool damageable)
	{
		if (m_Damageable != damageable)
		{
			m_Damageable = damageable;
			if (DamageableChangeEvent != null)
				DamageableChangeEvent(this, damageable);
		}
	}
}
