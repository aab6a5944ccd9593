/*
 * Bank event tile that builds its content at runtime. Each Init overload calls the base Init,
 * loads a label prefab from Resources into m_container, sets the background texture and fills the
 * prefab's labels. The overload decides the layout: two texts use x3, three texts use 30, and two
 * texts plus an item id use the picture layout. UpdateEvent then refreshes the countdown label.
 */
using UnityEngine;
public class UIEventItemBank: UIEventItem
{
	//BackgroundImage
	private const string blue = "Textures/Dynamic/action_blue1";
	private const string green = "Textures/Dynamic/action_green1";

	//Labels
	private const string type_x3 = "Prefabs/GUI/Windows/GridItems/UIEvent_Type_X3";
	private const string type_30 = "Prefabs/GUI/Windows/GridItems/UIEvent_Type_30";

	/// <summary>
	/// С КАРТИНКОЙ И ТОЛЬКО ДВУМЯ ТАБЛИЧКАМИ
	/// </summary>
	private const string type_item = "Prefabs/GUI/Windows/GridItems/UIEvent_Type_Item";


	[SerializeField]
	private UITexturePlus m_texture;

	[SerializeField] 
	private UILabel m_EventTimer;

	/// <summary>
	/// Label prefab component created by the last Init call; its Labels and Images lists are
	/// indexed by position.
	/// </summary>
	private UIEventType m_evetnType;

	public enum BackgroundType
	{
		GreenBackground,
		BlueBackground
	};

	public enum LabelType
	{
		type_x3,
		type_30,
		type_item,
	}

	private inTime m_time = new inTime();

	public override MyEventType Type
	{
		get
		{
			return MyEventType.bankevent;
		}
	}

	/// <summary>
	/// Write-only: assigning a value switches m_texture to the blue or green texture path.
	/// </summary>
	private BackgroundType m_background
	{
		set
		{
			switch (value)
			{
				case BackgroundType.BlueBackground:
					m_texture.TextureName = blue;
					break;

				case BackgroundType.GreenBackground:
					m_texture.TextureName = green;
					break;
			}
		}
	}

	public void Init(BackgroundType background, string topLabelText, string middleLabelText, int itemID)
	{
		Init();
		m_evetnType = CreateLabels(LabelType.type_item);
		m_background = background;

		m_evetnType.Labels[0].text = topLabelText;
		m_evetnType.Labels[1].text = middleLabelText;

		// An id of 0 means no picture, so the image object is hidden instead of being given
		// texture 0.
		if (itemID == 0)
			m_evetnType.Images[0].gameObject.SetActive(false);
		else
			m_evetnType.Images[0].TextureId = itemID;
	}

	public void Init(BackgroundType background, string topLabelText, string middleLabelText)
	{
		Init();
		m_evetnType = CreateLabels(LabelType.type_x3);
		m_background = background;

		m_evetnType.Labels[0].text = topLabelText;
		m_evetnType.Labels[1].text = middleLabelText;



	}

	public void Init(BackgroundType background, string topLabelText, string middleLabelText, string bottomLabelText)
	{
		Init();
		m_evetnType = CreateLabels(LabelType.type_30);
		m_background = background;

		m_evetnType.Labels[0].text = topLabelText;
		m_evetnType.Labels[1].text = middleLabelText;
		m_evetnType.Labels[2].text = bottomLabelText;
	}

	/// <summary>
	/// Maps the layout to its prefab path and instantiates it under m_container. Returns null if
	/// the layout is unknown, the prefab doesn't load or instantiation fails.
	/// </summary>
	private UIEventType CreateLabels(LabelType lType)
	{
		string s = string.Empty;
		switch (lType)
		{
			case LabelType.type_30:
				s = type_30;
				break;
			case LabelType.type_x3:
				s = type_x3;
				break;
			case LabelType.type_item:
				s = type_item;
				break;
			default:
				return null;
		}

		var prefab = Resources.Load(s) as GameObject;
		if(prefab==null)
			return null;

		GameObject go = Drameren.Tools.Instantiate(prefab, m_container);

		if (go == null)
			return null;

		return go.GetComponent<UIEventType>();
	}

	public void UpdateEvent(double EventTime)
	{
		m_time.SetTime(EventTime);
		{
			string label = string.Empty;
			// Shows the two largest units: days and hours if there are days, else hours and
			// minutes, else minutes and seconds. For example, day 0, hou 3, min 7 gives 03 plus
			// the hour text, a space, then 07 plus the minute text.
			if (m_time.day > 0)
			{
				label = m_time.day.ToString("00") + LocMan.GetStr("time_day") + " " +
				        m_time.hou.ToString("00") + LocMan.GetStr("time_hour");
			}
			else if (m_time.hou > 0)
			{
				label = m_time.hou.ToString("00") + LocMan.GetStr("time_hour") + " " +
				        m_time.min.ToString("00") + LocMan.GetStr("time_minute");
			}
			else
			{
				label = m_time.min.ToString("00") + LocMan.GetStr("time_minute") + " " +
				        m_time.sec.ToString("00") + LocMan.GetStr("time_second");
			}

			m_EventTimer.text = label;
		}
	}

	public override void HandleOnButtonClick(UIBaseControl obj)
	{
		base.HandleOnButtonClick(obj);
	}
}
