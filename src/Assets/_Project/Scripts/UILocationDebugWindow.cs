/*
 * An immediate-mode GUI debug window that splits the screen into four equal columns: location
 * descriptions, start buttons, instant defeat and victory buttons, then close and load buttons. It
 * draws only while the window is open and focused, and its sizes are taken from the screen when it
 * opens.
 */
using UnityEngine;


public class UILocationDebugWindow : UIBaseWindow {

	float m_ColumnWidth = 1f;
	/// <summary>
	/// Stays empty until OnOpened sizes the buttons.
	/// </summary>
	GUILayoutOption[] m_DefaultStyle = new GUILayoutOption[0];

	protected override void OnOpened(object context)
	{
		base.OnOpened(context);

		// Integer division of the screen size, e.g. width 1080 gives columns of 270, and height
		// 1920 gives buttons 192 tall.
		m_ColumnWidth = Screen.width / 4;
		m_DefaultStyle = new GUILayoutOption[] { GUILayout.Width(m_ColumnWidth), GUILayout.Height(Screen.height / 10) };
	}


	void OnGUI()
	{
		// Nothing is drawn in any other window state.
		if(State != WindowState.OpenedAndFocused)
			return;

		// Column 0
		GUILayout.BeginArea(new Rect(m_ColumnWidth * 0, 0, m_ColumnWidth, Screen.height));
		GuiColumn0();
		GUILayout.EndArea();

		// Column 1
		GUILayout.BeginArea(new Rect(m_ColumnWidth * 1, 0, m_ColumnWidth, Screen.height));
		GuiColumn1();
		GUILayout.EndArea();

		// Column 2
		GUILayout.BeginArea(new Rect(m_ColumnWidth * 2, 0, m_ColumnWidth, Screen.height));
		GuiColumn2();
		GUILayout.EndArea();

		// Column 3
		GUILayout.BeginArea(new Rect(m_ColumnWidth * 3, 0, m_ColumnWidth, Screen.height));
		GuiColumn3();
		GUILayout.EndArea();
	}

	void GuiColumn0()
	{
		foreach(var location in LocationManager.Instance.Locations)
		{
			GUILayout.Label(location.ToString(), GUILayout.Width(m_ColumnWidth));
		}
	}

	void GuiColumn1()
	{
		foreach(var location in LocationManager.Instance.Locations)
		{
			if (GUILayout.Button("Start location " + location.Item.m_itemId, m_DefaultStyle))
			{
				LocationManager.Instance.StartLocation(location.Item.m_itemId);
			}
		}
	}

	void GuiColumn2()
	{
		foreach(var location in LocationManager.Instance.Locations)
		{
			if (GUILayout.Button("Instant Defeat " + location.Item.m_itemId, m_DefaultStyle))
			{
				location.InstantDefeat();
			}
		}

		foreach(var location in LocationManager.Instance.Locations)
		{
			if (GUILayout.Button("Instant Victory " + location.Item.m_itemId, m_DefaultStyle))
			{
				location.InstantVictory();
			}
		}
	}
	
	void GuiColumn3()
	{
		// Only the close button is red; the color is reset to white for the rest.
		GUI.contentColor = Color.red;
		if (GUILayout.Button("CLOSE", m_DefaultStyle))
		{
			Close();
		}
		GUI.contentColor = Color.white;

		// The current location, default included, gets no load button.
		if(GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
			if (GUILayout.Button("Load Default", m_DefaultStyle))
			{
				GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
			}

		foreach(var location in LocationManager.Instance.Locations)
		{
			if(GameManager.LocationItemId != location.Item.m_itemId)
				if (GUILayout.Button("Load " + location.Item.m_itemId, m_DefaultStyle))
				{
					GameManager.Instance.LoadLocation(location.Item.m_itemId);
				}
		}
	}
}
