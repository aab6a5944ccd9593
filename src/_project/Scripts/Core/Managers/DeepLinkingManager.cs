/*
 * Checks a platform proxy for a pending deep link at start, on resume and on ticks at most once
 * per second. Each check is skipped while processing is locked. A known scheme prefix is removed,
 * and a promocode path sends a redeem command to the server. A non-empty reward is deposited and
 * shown in the purchase-complete window.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;
using MiriVik;
using Drameren;

public class DeepLinkingManager : BaseManager, ITickable
{
	/// <summary>
	/// Each scheme ends with a colon, so none is a prefix of another and the first match is the
	/// only match.
	/// </summary>
	private static string[] DEEPLINK_SCHEMES = 
	{
		"transportempire:",
		"transportempiretest:",
		"transportempireamazon:",
		"transportempiregp:",
		"transportempirejptest:",
		"transportempirejp:",
		"transportempiregpjp:",
	};

	private const float PROCESS_INTERVAL = 1f;
	private const string PROMOCODE_PATH = "//promocode/";

	public static DeepLinkingManager Instance { get { return GameManager.Instance != null ? GameManager.Instance.GetManager<DeepLinkingManager>() : null; }}
	public bool DeeplinkProcessingLocked { get; set; }

	private IDeepLinkingProxy m_Proxy;
	private float m_LastProcessTime;

	public override void Init()
	{
		base.Init();

		// The Android proxy is created here whatever the platform.
		m_Proxy = new DeepLinkingProxyAndroid();
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();

		ProcessLastDeepLink();
	}

	public override void OnPause(bool paused)
	{
		base.OnPause(paused);

		if (!paused)
		{
			ProcessLastDeepLink();
		}
	}

	public void Tick(float deltaTime)
	{
		// Time.time decides the gap, so a check runs when more than one second has passed since
		// the last one.
		if (Time.time - m_LastProcessTime > PROCESS_INTERVAL)
		{
			ProcessLastDeepLink();
		}
	}

	private void ProcessLastDeepLink()
	{
		// The timestamp is set before the lock check, so checks while locked still restart the
		// interval.
		m_LastProcessTime = Time.time;

		if (DeeplinkProcessingLocked)
		{
			return;
		}

		try
		{
			string url = m_Proxy.GetDeepLink();

			// An empty link means nothing is pending.
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			Debug.Log(string.Format("DeepLinkingManager::ProcessLastDeepLink url={0}", url));

			for (int i = 0; i < DEEPLINK_SCHEMES.Length; ++i)
			{
				string scheme = DEEPLINK_SCHEMES[i];

				// A URL with no known scheme is logged and ignored.
				if (url.StartsWith(scheme))
				{
					string deeplink = url.Substring(scheme.Length);

					ProcessDeeplink(deeplink);
					break;
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	private void ProcessDeeplink(string deeplink)
	{
		Debug.Log(string.Format("DeepLinkingManager::ProcessDeeplink deeplink={0}", deeplink));

		if (deeplink.StartsWith(PROMOCODE_PATH))
		{
			string promocode = deeplink.Substring(PROMOCODE_PATH.Length);

			ProcessPromocode(promocode);
		}
	}

	private void ProcessPromocode(string promocode)
	{
		Debug.Log(string.Format("DeepLinkingManager::ProcessPromocode promocode={0}", promocode));

		// Example: "//promocode/" yields an empty code, and no command is sent.
		if (!string.IsNullOrEmpty(promocode))
		{
			var command = new RedeemPromocodeCommand(promocode);

			command.Completed += OnRedeemPromocodeCommandCompleted;
			ServerCommandTransport.Instance.EnqueueCommand(command);
		}
	}

	private void OnRedeemPromocodeCommandCompleted(ServerCommand sender)
	{
		var command = sender as RedeemPromocodeCommand;

		if (command != null)
		{
			// An empty reward is neither deposited nor shown.
			if (!command.Reward.IsEmpty())
			{
				Drameren.Tools.Deposit(command.Reward, GameTransactionContextType.deepLink);

				var data = new UIPurchaseCompleteWindowEx.ContextData();

				data.m_Reward = command.Reward;
				WindowsManager.Instance.OpenWindow("UIPurchaseCompleteWindowEx", data);
			}
		}
	}
}
