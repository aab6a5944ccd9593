/*
 * Maps a list of sections onto the child section buttons found in Awake and tracks one selected
 * section. Buttons are sorted by object name, so the names, not the hierarchy order, decide which
 * section each button shows. DisplaySections fills the first buttons with section ids and
 * captions, hides the rest, rearranges the children and clears the selection. A button click then
 * selects its section by id, updates every button's Selected flag and raises
 * SelectedSectionChange. Sections starts null until DisplaySections runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISectionSelectorWidget : UIBaseControl
{
	public class Section
	{
		public int Id
		{
			get;
			private set;
		}

		public string Caption
		{
			get;
			private set;
		}

		public Section(int id, string caption)
		{
			this.Id = id;
			this.Caption = caption;
		}
	}

	public List<UISectionSelectorButtonWidget> SectionButtons
	{
		get;
		private set;
	}

	public List<UISectionSelectorWidget.Section> Sections
	{
		get;
		private set;
	}

	public UISectionSelectorWidget.Section SelectedSection
	{
		get;
		private set;
	}

	public event Action<UISectionSelectorWidget, UISectionSelectorWidget.Section> SelectedSectionChange;

	private void Awake()
	{
		this.SectionButtons = Enumerable.ToList<UISectionSelectorButtonWidget>(base.GetComponentsInChildren<UISectionSelectorButtonWidget>());
		// string.Compare is culture-sensitive and not numeric, so "Button10" sorts before
		// "Button2".
		this.SectionButtons.Sort((UISectionSelectorButtonWidget a, UISectionSelectorButtonWidget b) => string.Compare(a.name, b.name));
		for (int i = 0; i < this.SectionButtons.Count; i++)
		{
			this.SectionButtons[i].OnButtonClick += new Action<UIBaseControl>(this.OnSectionButtonClicked);
		}
	}

	private void OnSectionButtonClicked(UIBaseControl sender)
	{
		this.SelectSection((sender as UISectionSelectorButtonWidget).SectionId);
	}

	public void DisplaySections(Vector2 interval, bool centered, params UISectionSelectorWidget.Section[] sections)
	{
		this.DisplaySections(Enumerable.ToList<UISectionSelectorWidget.Section>(sections), interval, centered);
	}

	public void DisplaySections(List<UISectionSelectorWidget.Section> sections, Vector2 interval, bool centered)
	{
		this.Sections = sections;
		// With 5 buttons and 3 sections, buttons 0 to 2 show the sections and buttons 3 and 4 are
		// hidden; sections beyond the button count stay in Sections but get no button.
		for (int i = 0; i < this.SectionButtons.Count; i++)
		{
			if (i < this.Sections.Count)
			{
				this.SectionButtons[i].gameObject.SetActiveAndUpdateWidgets(true);
				this.SectionButtons[i].SectionId = this.Sections[i].Id;
				this.SectionButtons[i].CaptionLabel.text = this.Sections[i].Caption;
			}
			else
			{
				this.SectionButtons[i].gameObject.SetActiveAndUpdateWidgets(false);
			}
		}
		base.GetComponent<Transform>().ArrangeChildren(interval, centered, true);
		// Passing null resets the selection, and it fires SelectedSectionChange with null if a
		// section was selected before.
		this.SelectSection(null);
	}

	public bool ContainsSection(int sectionId)
	{
		return Enumerable.Any<UISectionSelectorWidget.Section>(this.Sections, (UISectionSelectorWidget.Section arg) => arg.Id == sectionId);
	}

	/// <summary>
	/// An unknown id yields null, which clears the selection instead of keeping the old one.
	/// </summary>
	public void SelectSection(int sectionId)
	{
		UISectionSelectorWidget.Section section = Enumerable.FirstOrDefault<UISectionSelectorWidget.Section>(this.Sections, (UISectionSelectorWidget.Section arg) => arg.Id == sectionId);
		this.SelectSection(section);
	}

	public void SelectSection(UISectionSelectorWidget.Section section)
	{
		// Sections are compared by reference, so reselecting the same object does nothing, while a
		// different Section object with the same id still counts as a change.
		if (this.SelectedSection != section)
		{
			this.SelectedSection = section;
			this.RefreshSectionButtons();
			if (this.SelectedSectionChange != null)
			{
				this.SelectedSectionChange(this, this.SelectedSection);
			}
		}
	}

	/// <summary>
	/// Buttons are matched by id, so several buttons sharing the selected id are all marked
	/// selected.
	/// </summary>
	private void RefreshSectionButtons()
	{
		if (this.SelectedSection != null)
		{
			for (int i = 0; i < this.SectionButtons.Count; i++)
			{
				this.SectionButtons[i].Selected = (this.SectionButtons[i].SectionId == this.SelectedSection.Id);
			}
		}
		else
		{
			for (int j = 0; j < this.SectionButtons.Count; j++)
			{
				this.SectionButtons[j].Selected = false;
			}
		}
	}
}
