/*
 * Switches between two objects: IsOn activates m_OnObject and deactivates m_OffObject, or the
 * reverse, and acts only when the value changes.
 */
using UnityEngine;

public class UISwitcher : MonoBehaviour
{
	public GameObject m_OnObject;

	public GameObject m_OffObject;

	private bool m_IsOn;

	public bool IsOn
	{
		get
		{
			return this.m_IsOn;
		}
		set
		{
			if (this.m_IsOn != value)
			{
				this.m_IsOn = value;
				if (this.m_OnObject != null)
				{
					this.m_OnObject.SetActive(this.m_IsOn);
				}
				if (this.m_OffObject != null)
				{
					this.m_OffObject.SetActive(!this.m_IsOn);
				}
			}
		}
	}

	private void Awake()
	{
		this.IsOn = false;
		// IsOn already starts false, so the assignment above changes nothing; these lines set the
		// initial off state directly.
		this.m_OnObject.SetActive(false);
		this.m_OffObject.SetActive(true);
	}
}
