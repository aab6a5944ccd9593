using System;
using System.Collections.Generic;
using System.Linq;

/// The bank's offers (in-app purchases) and the running bank event, as the server lists them.
public class BankManager : BaseManager, ITickable
{
	private const float REFRESH_INTERVAL = 10 * 60f;
	private const float RETRY_INTERVAL = 60f;

	private List<BankService> m_Services = new List<BankService>();
	private List<BankService> m_AllServices = new List<BankService>();
	private BankEvent m_BankEvent;
	private float m_RefreshTimer;
	private bool m_Refreshing;

	public event Action UpdateCompleted;
	public event Action OnEventComplete;

	public static BankManager Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<BankManager>() : null; }
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
		Refresh();
	}

	public override void OnPause(bool paused)
	{
		base.OnPause(paused);
		if (!paused)
			m_RefreshTimer = 0f;
	}

	public void Tick(float deltaTime)
	{
		if (m_BankEvent != null)
		{
			m_BankEvent.timeLeft -= deltaTime;
			if (m_BankEvent.timeLeft <= 0)
			{
				m_BankEvent = null;
				if (OnEventComplete != null)
					OnEventComplete();
				m_RefreshTimer = 0f;
			}
		}

		m_RefreshTimer -= deltaTime;
		if (m_RefreshTimer <= 0f)
			Refresh();
	}

	private void Refresh()
	{
		if (m_Refreshing)
			return;

		m_Refreshing = true;
		m_RefreshTimer = REFRESH_INTERVAL;
		var command = new GetBankServicesCommand();
		command.Completed += OnGetBankServicesCommandCompleted;
		ServerCommandTransport.Instance.EnqueueCommand(command);
	}

	private void OnGetBankServicesCommandCompleted(ServerCommand sender)
	{
		m_Refreshing = false;
		var command = (GetBankServicesCommand) sender;
		if (!command.Succeeded)
		{
			m_RefreshTimer = RETRY_INTERVAL;
			return;
		}

		m_Services = command.BankServices;
		m_AllServices = command.AllServices;
		m_BankEvent = command.BankEvent;
		if (UpdateCompleted != null)
			UpdateCompleted();
	}

	public BankService GetService(int serviceId)
	{
		return m_Services.FirstOrDefault(arg => arg.service_id == serviceId) ?? m_AllServices.FirstOrDefault(arg => arg.service_id == serviceId);
	}

	public BankService GetServiceByMarketName(string marketName)
	{
		return m_Services.Concat(m_AllServices).FirstOrDefault(arg => arg.GetPlatformSpecificServiceMarketName() == marketName);
	}

	/// The gold pack at the given place of the bank's gold column.
	public BankService GetBankGoldService(int position)
	{
		return m_Services.FirstOrDefault(arg => arg.money_real > 0 && arg.service_position == position);
	}

	public BankService GetBankSilverService(int position)
	{
		return m_Services.FirstOrDefault(arg => arg.money_real <= 0 && arg.money_game > 0 && arg.service_position == position);
	}

	public BankEvent GetBankEvent()
	{
		return m_BankEvent;
	}
}
