/*
 * Tracks which child button was last clicked, as an index into the buttons sorted by object name.
 * CurrentSectionChange is raised whenever the index changes, so clicking the current button again
 * raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWindowSectionWidget : UIBaseControl
{
	/// <summary>
	/// Starts at 0, so a first click on the first button in name order raises no event.
	/// </summary>
	private int m_CurrectSection;

	public List<UIBaseButton> SectionButtons
	{
		get;
		private set;
	}

	public int CurrentSection
	{
		get
		{
			return this.m_CurrectSection;
		}
		set
		{
			if (this.m_CurrectSection != value)
			{
				this.m_CurrectSection = value;
				this.OnCurrentSectionChanged();
			}
		}
	}

	public event Action<UIWindowSectionWidget> CurrentSectionChange;

	private void Awake()
	{
		this.SectionButtons = Enumerable.ToList<UIBaseButton>(Enumerable.OrderBy<UIBaseButton, string>(base.GetComponentsInChildren<UIBaseButton>(), (UIBaseButton arg) => arg.name));
		foreach (UIBaseButton uibaseButton in this.SectionButtons)
		{
			uibaseButton.OnButtonClick += new Action<UIBaseControl>(this.OnSectionButtonClicked);
		}
	}

	private void OnSectionButtonClicked(UIBaseControl sender)
	{
		// A sender that is not in the list gives an index of -1.
		this.CurrentSection = this.SectionButtons.IndexOf(sender as UIBaseButton);
	}

	private void OnCurrentSectionChanged()
	{
		if (this.CurrentSectionChange != null)
		{
			this.CurrentSectionChange(this);
		}
	}
}
