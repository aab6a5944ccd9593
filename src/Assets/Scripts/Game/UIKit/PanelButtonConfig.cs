/*
 * Looks up a button sprite name for the chosen background colour and stores it alongside a label
 * text; both values are set only in the constructor and are read by UIPanelButton.Init.
 */
using System.Collections.Generic;

public class PanelButtonConfig
{
	#region Declaration

	public enum BackgroundColor
	{
		None,
		Grey,
		Green,
		Blue,
		Red,
		Gold,
	}

	#endregion

	public string ButtonSpriteName { get; private set; }

	public string LabelText { get; private set; }

	private Dictionary<BackgroundColor, string>	m_Color2SpriteName;

	public PanelButtonConfig(BackgroundColor color, string labelText)
	{
		m_Color2SpriteName = new Dictionary<BackgroundColor, string>
		{
			{ BackgroundColor.None,	string.Empty },
			{ BackgroundColor.Grey,	"grey_button" },
			{ BackgroundColor.Green,"green_button" },
			{ BackgroundColor.Blue,	"blue_button" },
			{ BackgroundColor.Red,	"red_button" },
			{ BackgroundColor.Gold,	"gold_button" },
		};

		// None maps to an empty sprite name, and an enum value cast from an integer outside this
		// table makes the lookup throw KeyNotFoundException.
		ButtonSpriteName = m_Color2SpriteName[color];
		LabelText = labelText;
	}
}
