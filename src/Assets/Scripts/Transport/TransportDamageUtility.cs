using UnityEngine;

/// <summary>
/// Прочность транспорта (обратная сторона урона) и её классы для отображения
/// </summary>
public static class TransportDamageUtility
{
	public const int DURABILITY_CLASS_COUNT = 4;

	private static readonly Color[] s_ClassColors =
	{
		new Color(0.85f, 0.15f, 0.1f), new Color(0.95f, 0.55f, 0.1f), new Color(0.95f, 0.85f, 0.15f), new Color(0.3f, 0.8f, 0.2f)
	};

	public static int GetCurrentDurability(this IDamageableTransport transport)
	{
		return Mathf.Max(0, transport.MaxDamage - transport.CurrentDamage);
	}

	public static float GetCurrentDurabilityNormalized(this IDamageableTransport transport)
	{
		return transport.MaxDamage > 0 ? Mathf.Clamp01((float)transport.GetCurrentDurability() / transport.MaxDamage) : 1f;
	}

	/// <returns>0 (почти сломан) .. DURABILITY_CLASS_COUNT - 1 (новый)</returns>
	public static int GetDurabilityClass(this IDamageableTransport transport)
	{
		return CalculateDurabilityClass(transport.GetCurrentDurabilityNormalized());
	}

	public static int CalculateDurabilityClass(float normalizedDurability)
	{
		return Mathf.Clamp(Mathf.CeilToInt(Mathf.Clamp01(normalizedDurability) * DURABILITY_CLASS_COUNT) - 1, 0, DURABILITY_CLASS_COUNT - 1);
	}

	public static Color CalculateDurabilityClassColor(float normalizedDurability)
	{
		return s_ClassColors[CalculateDurabilityClass(normalizedDurability)];
	}
}
