/*
 * Debug window drawn with Unity's immediate-mode GUI. While the window is opened and focused,
 * OnGUI splits the screen into four equal columns: cheat buttons, build and player info, profile
 * and service actions, and a close button. OnOpened sizes the columns and controls from the
 * current screen, so they are recalculated only when the window opens. The buttons act directly on
 * the player profile, inventory, time scale and global parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDebugWindow : UIBaseWindow
{

	#region Debug test

	private List<int> ErrorList;


	#endregion


	private float m_ColumnWidth = 1;
	/// <summary>
	/// Shared width and height options for every control, rebuilt in OnOpened.
	/// </summary>
	GUILayoutOption[] m_DefaultStyle = new GUILayoutOption[] {};

	protected override void OnOpened(object context)
	{
		base.OnOpened(context);
		// Screen.width / 4 is integer division, so a 1023-pixel-wide screen gives columns of 255.
		m_ColumnWidth = Screen.width / 4;
		// Each control is a quarter of the screen wide and a twentieth of its height tall, for
		// example 54 pixels on a 1080-pixel-high screen.
		m_DefaultStyle = new GUILayoutOption[] {
			GUILayout.Width(m_ColumnWidth), GUILayout.Height(Screen.height / 20)
		};
	}

	private void OnGUI()
	{
		// OnGUI can run several times per frame; this check keeps the window from drawing or
		// reacting to input unless it is opened and focused.
		if (State != WindowState.OpenedAndFocused)
			return;

		GUILayout.BeginArea(new Rect(m_ColumnWidth * 0, 0, m_ColumnWidth, Screen.height));
		GuiColumn0();
		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(m_ColumnWidth * 1, 0, m_ColumnWidth, Screen.height));
		GuiColumn1();
		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(m_ColumnWidth * 2, 0, m_ColumnWidth, Screen.height));
		GuiColumn2();
		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(m_ColumnWidth * 3, 0, m_ColumnWidth, Screen.height));
		GuiColumn3();
		GUILayout.EndArea();
	}

	void GuiColumn0()
	{
		// Red applies to the time-scale label and its two buttons; the colour is reset to white
		// before the money buttons.
		GUI.contentColor = Color.red;
		GUILayout.Label("Time Scale: " + Time.timeScale, m_DefaultStyle);
		if (GUILayout.Button("Time Scale Reset", m_DefaultStyle))
		{
			Time.timeScale = 1;
		}

		if (GUILayout.Button("Time Scale +10", m_DefaultStyle))
		{
			// Clamped to 1..100, so starting from 1 the steps go 11, 21, and so on to 91, then
			// 100, where it stays.
			Time.timeScale = Mathf.Clamp(Time.timeScale + 10, 1, 100);
		}

		GUI.contentColor = Color.white;
		if (GUILayout.Button("Silver +100000", m_DefaultStyle))
		{
			PlayerProfileManager.Instance.AddMoney(100000, 0);
		}

		if (GUILayout.Button("Gold +10000", m_DefaultStyle))
		{
			PlayerProfileManager.Instance.AddMoney(0, 10000);
		}

		if (GUILayout.Button("Gold +1 (PURCHASED)", m_DefaultStyle))
		{
			PlayerProfileManager.Instance.AddMoney(0, 1);
			PlayerProfileManager.Instance.AddPurchasedRealMoney(1);
		}

		if (GUILayout.Button("SPEND ALL MONEY", m_DefaultStyle))
		{
			PlayerProfileManager.Instance.SpendMoney(PlayerProfileManager.Instance.MoneyGame, PlayerProfileManager.Instance.MoneyReal);
		}

		if (GUILayout.Button("SPEND ALL RESOURCES", m_DefaultStyle))
		{
			// Walks the existing inventory slots that hold resource items. Clear All Resources
			// below instead walks every resource item in the catalog and looks up its slot.
			foreach (var item in InventoryManager.Instance.GetSlots().Where(arg => arg.Item.Type == BaseItem.ItemType.Resource))
			{
				item.RemoveItems(item.Amount);
			}
		}

		if (GUILayout.Button("Exp +10000", m_DefaultStyle))
		{
			PlayerProfileManager.Instance.AddExperience(10000);
		}

		if (GUILayout.Button("Level + 1", m_DefaultStyle))
		{
			// Adds exactly the experience still missing for the next level; for example, 1500
			// needed with 1200 held adds 300.
			int experience = PlayerProfileManager.Instance.NextPlayerLevelData.m_experience - PlayerProfileManager.Instance.Experience;
			PlayerProfileManager.Instance.AddExperience(experience);
		}

		if (GUILayout.Button("Crystal +10", m_DefaultStyle))
		{
			InventoryManager.Instance.GetSlot(812).AddItemsUnlimited(10);
		}

		if (GUILayout.Button("Crystal -10", m_DefaultStyle))
		{
			InventoryManager.Instance.GetSlot(812).RemoveItems(10);
		}
		
		if (GUILayout.Button("Set Gold = 0", m_DefaultStyle))
		{
			PlayerProfileManager.Instance.SpendMoney(0, PlayerProfileManager.Instance.MoneyReal);
		}
		
		if (GUILayout.Button("Clear All Resources", m_DefaultStyle))
		{
			ResourceItem[] resourceItems = PrefabData<ItemManager>.Instance.GetItems<ResourceItem>().ToArray();
			foreach (var item in resourceItems)
			{
				InventorySlot slot = InventoryManager.Instance.GetSlot(item.m_itemId);
				
				if (slot != null)
					slot.RemoveItems(slot.Amount);
			}
		}
	}


	void GuiColumn1()
	{
		// Column 1 only draws labels, rebuilt on every OnGUI pass.
		GUILayout.Label(string.Format("Build: {0} v. {1}", GameManager.Instance.Configuration.ConfigName, GameManager.Instance.ClientBundleVersion));
		GUILayout.Label(string.Format("UserId={0}", PlayerProfileManager.Instance.UserId));
		GUILayout.Label(string.Format("UDID: {0}", SystemInfo.deviceUniqueIdentifier));
		GUILayout.Label(string.Format("Server bundle version: v. {0}", GameManager.Instance.ServerBundleVersion));
		GUILayout.Label(string.Format("Config: {0}", GameManager.Instance.Configuration));
		GUILayout.Label(string.Format("Facebook Online={0} me={2}", FacebookManager.Instance.Online, null, (FacebookManager.Instance.Me != null ? FacebookManager.Instance.Me.Id : "null")));


		GUILayout.Label(string.Format("Gold={0} Purchased Gold={1}", PlayerProfileManager.Instance.MoneyReal, PlayerProfileManager.Instance.PurchasedMoneyReal));
		GUILayout.Label(string.Format("Player Level = {0}", PlayerProfileManager.Instance.PlayerLevel));
		GUILayout.Label(string.Format("Cheater status = {0}", PlayerProfileManager.Instance.CheaterState));
		GUILayout.Label(string.Format("Current Delta Time = {0}", LogicTimeManager.Instance.CurrentDeltaTime));
		GUILayout.Label(string.Format("Total Cheat Time = {0}", LogicTimeManager.Instance.TotalCheatTime));
	}

	void GuiColumn2()
	{
		if (GUILayout.Button("Reset Profile", m_DefaultStyle))
		{
            Close();
			GameManager.Instance.ClearProfile();
		}

		if (GUILayout.Button("Facebook Connect", m_DefaultStyle))
		{
			FacebookManager.Instance.Connect();
		}

		if (GUILayout.Button("Facebook Disconnect", m_DefaultStyle))
		{
			FacebookManager.Instance.Disconnect();
		}

		if (GUILayout.Button("Add Mine Managers", m_DefaultStyle))
		{
			AdministratorItem[] administrators = PrefabData<ItemManager>.Instance.GetItems<AdministratorItem>().ToArray();
			foreach (var administrator in administrators)
			{
				var itInventorySlot = InventoryManager.Instance.GetSlot(administrator.m_itemId);
				if (itInventorySlot != null)
					itInventorySlot.AddItemsUnlimited();
			}
		}

		if (GUILayout.Button("Many Map Events", m_DefaultStyle))
		{
			// Raises the map event count to 1000 and narrows the event time range to 0.01 to 0.02;
			// the values are passed as strings.
			GameManager.Instance.m_globalParameters.SetValue(GlobalParameters.Type.MapEventsCount, "1000");
			GameManager.Instance.m_globalParameters.SetValue(GlobalParameters.Type.MapEventMaxTime, "0.02");
			GameManager.Instance.m_globalParameters.SetValue(GlobalParameters.Type.MapEventMinTime, "0.01");
		}
		
		if (GUILayout.Button("Download Localizations", m_DefaultStyle))
			new GameObject("Localization Updater").AddComponent<ServerLocalizationUpdater>();

        if (GUILayout.Button("ERROR", m_DefaultStyle))
        {
            Debug.LogError("TestError");

            ErrorList.Add(0);
        }
	}

	void GuiColumn3()
	{
        // Red marks only the close button; white is restored after it.
        GUI.contentColor = Color.red;
        if (GUILayout.Button("CLOSE", m_DefaultStyle))
            Close();
        GUI.contentColor = Color.white;
	}
}
