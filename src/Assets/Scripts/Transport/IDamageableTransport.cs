/// Transport that wears with use: damage grows up to MaxDamage; past CriticalDamage it may break.
public interface IDamageableTransport
{
	event TransportDamageEventHandler CurrentDamageChangeEvent;

	event TransportDamageEventHandler MaxDamageChangeEvent;

	event TransportDamageableEventHandler DamageableChangeEvent;

	int CurrentDamage { get; }

	int MaxDamage { get; }

	int CriticalDamage { get; }

	bool Damageable { get; }

	void InflictDamage(int amount);

	void Heal(int amount);
}
