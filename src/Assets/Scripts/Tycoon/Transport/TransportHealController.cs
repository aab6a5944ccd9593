using System;
using System.Collections.Generic;
using Drameren;

/// <summary>
/// Модуль автолечения: установленный и включённый на паровозе, он чинит износ состава по возвращении из рейса.
/// </summary>
public class TransportHealController
{
	/// <summary>Вылечен объект (паровоз или вагон)</summary>
	public event Action<TransportHealController, object> HealEvent;

	/// <summary>Установка модуля бесплатна (обучение)</summary>
	public bool InstallHealerFreeModeEnabled { get; set; }

	public bool CheckInstallEngineAutoheal(TransportEngine engine, OptionalOut<GameError> error = null)
	{
		if (engine == null || engine.AutohealInstalled)
			return TransportUtility.Fail(error, engine == null ? GameErrorCode.InvalidObject : GameErrorCode.InvalidState, engine);
		if (engine.Broken)
			return TransportUtility.Fail(error, GameErrorCode.EngineIsBroken, engine);
		return InstallHealerFreeModeEnabled || Tools.CheckPayWithdraw(engine.GetEnableAutohealPrice(), error);
	}

	public bool InstallEngineAutoheal(TransportEngine engine, OptionalOut<GameError> error = null)
	{
		if (!CheckInstallEngineAutoheal(engine, error))
			return false;
		if (!InstallHealerFreeModeEnabled)
			Tools.Withdraw(engine.GetEnableAutohealPrice(), GameTransactionContextType.transport, engine.ItemData.m_itemId);
		engine.AutohealInstalled = true;
		engine.AutohealEnabled = true;
		return true;
	}

	public bool SetAutohealEnabled(TransportEngine engine, bool enabled, OptionalOut<GameError> error = null)
	{
		if (engine == null || !engine.AutohealInstalled)
			return TransportUtility.Fail(error, engine == null ? GameErrorCode.InvalidObject : GameErrorCode.InvalidState, engine);
		engine.AutohealEnabled = enabled;
		return true;
	}

	/// <summary>Вызывается по окончании рейса: включённый модуль снимает износ паровоза и его вагонов</summary>
	public void HealAfterTrip(TransportEngine engine, IEnumerable<TransportWagon> wagons)
	{
		if (engine == null || !engine.AutohealInstalled || !engine.AutohealEnabled || engine.Broken)
			return;
		Heal(engine);
		if (wagons != null)
			foreach (var wagon in wagons)
				if (!wagon.Broken)
					Heal(wagon);
	}

	private void Heal(IDamageableTransport transport)
	{
		if (transport.CurrentDamage <= 0)
			return;
		transport.Heal(transport.CurrentDamage);
		if (HealEvent != null)
			HealEvent(this, transport);
	}

}
