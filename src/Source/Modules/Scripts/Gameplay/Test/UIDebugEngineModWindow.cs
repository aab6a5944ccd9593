/*
 * Debug window that lists transport engines with their level and upgrade status using
 * immediate-mode GUI. OnOpened copies the engine list once. Each OnGUI pass redraws every engine,
 * rechecks whether it can be upgraded and shows the error; the Upgrade button attempts the upgrade
 * and logs success or the returned error.
 */
using Drameren;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UIDebugEngineModWindow : UIBaseWindow
{
	private List<TransportEngine> m_Engines = new List<TransportEngine>();

	private StringBuilder m_StringBuilder = new StringBuilder(256);

	protected override void OnOpened(object context)
	{
		base.OnOpened(context);
        // The copy is taken at open, so engines added later are not listed until the window is
        // reopened.
        m_Engines = TransportManager.Instance.Engines.ToList();
	}

	private void OnGUI()
	{
		GUILayout.Label(string.Format("DEBUG ENGINE MOD WINDOW"));
		if (GUILayout.Button("Close"))
		{
			Close();
		}
		foreach (TransportEngine engine in m_Engines)
		{
			GUILayout.Label(string.Format(string.Empty));
			DrawItem(engine);
		}
	}

	private void DrawItem(TransportEngine engine)
	{
		m_StringBuilder.Length = 0;
		m_StringBuilder.Append("Engine\n");
		m_StringBuilder.AppendFormat("Engine (item_id:{0})\n", engine.ItemData.m_itemId);
		m_StringBuilder.AppendFormat("- name: {0}\n", engine.ItemData.m_itemDev2DevKey);
		m_StringBuilder.AppendFormat("- level: {0}/{1}\n", engine.Modification.Level, engine.Modification.MaxLevel);
		OptionalOut<GameError> optionalOut = new OptionalOut<GameError>();
		// The check runs on every GUI event, so the shown error tracks the current state; the
		// error line is printed whether or not an error was set.
		TransportManager.Instance.ModificationController.CheckUpgradeEngine(engine, optionalOut);
		m_StringBuilder.AppendFormat("error: {0}\n", optionalOut.Value);
		GUI.contentColor = Color.white;
		GUILayout.Label(m_StringBuilder.ToString());
		if (GUILayout.Button(string.Format("Upgrade")))
		{
			OptionalOut<GameError> optionalOut2 = new OptionalOut<GameError>();
			if (TransportManager.Instance.ModificationController.UpgradeEngine(engine, optionalOut2))
			{
				Debug.Log("UpgradeEngine SUCCEEDED");
			}
			else
			{
				Debug.LogError(string.Format("UpgradeEngine ERROR:{0}", optionalOut2.Value));
			}
		}
	}
}
