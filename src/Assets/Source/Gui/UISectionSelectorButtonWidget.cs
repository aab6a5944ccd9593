/*
 * A button that shows one of two child objects depending on whether its section is selected.
 * Setting Selected to a new value refreshes the objects immediately, and setting an equal value
 * does nothing. Start refreshes once so the initial state is shown.
 */
using UnityEngine;

public class UISectionSelectorButtonWidget : UIBaseButton
{
	[SerializeField]
	private GameObject m_SelectedObject;

	[SerializeField]
	private GameObject m_UnselectedObject;

	private bool m_Selected;

	public int SectionId
	{
		get;
		set;
	}

	public GameObject SelectedObject
	{
		get
		{
			return this.m_SelectedObject;
		}
	}

	public GameObject UnselectedObject
	{
		get
		{
			return this.m_UnselectedObject;
		}
	}

	public bool Selected
	{
		get
		{
			return this.m_Selected;
		}
		set
		{
			if (this.m_Selected != value)
			{
				this.m_Selected = value;
				this.OnSelectedChanged();
			}
		}
	}

	private void Start()
	{
		this.Refresh();
	}

	private void OnSelectedChanged()
	{
		this.Refresh();
	}

	/// <summary>
	/// Either object may be unassigned; the selected object is active exactly when Selected is
	/// true, and the unselected object when it is false.
	/// </summary>
	public void Refresh()
	{
		if (this.SelectedObject)
		{
			this.SelectedObject.SetActiveAndUpdateWidgets(this.Selected);
		}
		if (this.UnselectedObject)
		{
			this.UnselectedObject.SetActiveAndUpdateWidgets(!this.Selected);
		}
	}
}
