/*
 * One row of the friend-selection window. Assigning FacebookUser shows that user's picture and
 * name or clears them for null, Available shows or hides the checkbox, and Selected stores the
 * tick state, raises SelectionChange and updates the checkbox.
 */
using UnityEngine;
using System;

public class UISelectFriendsWindowItem : MonoBehaviour
{
    public UIAsyncImage m_FacebookUserImage;
    public UILabel m_NameLabel;
    public UICheckbox m_SelectCheckbox;

    private FacebookUser m_FacebookUser;
    private bool m_Available;
    private bool m_Selected;

    public event Action<UISelectFriendsWindowItem> SelectionChange;

    public FacebookUser FacebookUser
    {
        get
        {
            return m_FacebookUser;
        }
        set
        {
            m_FacebookUser = value;

            if (m_FacebookUser != null)
            {
                m_FacebookUserImage.DisplayPlayerPicture(m_FacebookUser);
                m_NameLabel.text = m_FacebookUser.Name;
            }
            else
            {
                m_FacebookUserImage.DisplayPlayerPicture((FacebookUser)null);
                m_NameLabel.text = string.Empty;
            }
        }
    }

    public bool Available
    {
        get
        {
            return m_Available;
        }
        set
        {
            m_Available = value;
            m_SelectCheckbox.gameObject.SetActive(m_Available);
        }
    }

    public bool Selected
    {
        get
        {
            return m_Selected;
        }
        set
        {
            m_Selected = value;

            // The event fires on every assignment, even one that keeps the value or comes from
            // code rather than a click, and it runs before the checkbox is updated.
            if (SelectionChange != null)
            {
                SelectionChange(this);
            }

            m_SelectCheckbox.isChecked = m_Selected;
        }
    }

    private void Start()
    {
        m_SelectCheckbox.OnCheckboxClick += OnCheckboxClicked;
    }

    private void OnCheckboxClicked(UICheckbox sender, bool value)
    {
        // Routing clicks through Selected makes them raise SelectionChange too.
        Selected = value;
    }
}
