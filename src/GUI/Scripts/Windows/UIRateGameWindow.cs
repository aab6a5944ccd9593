/*
 * Shows a rating window whose star checkboxes behave as a rating bar, with a character portrait
 * taken from a fixed item. The rate button appears only while at least one star is checked. Rating
 * with more than three stars queues a feedback command and opens the configured store link. Three
 * or fewer opens the comment window with the count. Closing the window also queues feedback with
 * the current count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public class UIRateGameWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_RateButton;

    [SerializeField]
    private Transform m_CharacterAnchor;

    [SerializeField]
    private UILabel m_CharacterName;

    [SerializeField]
    private UISprite m_RateButtonSprite;

    [SerializeField]
    private List<UICheckbox> m_Stars = new List<UICheckbox>();

    protected override void OnOpened(object context)
    {
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_RateButton.OnButtonClick += OnRateButtonClick;

        foreach (var star in m_Stars)
        {
            star.OnCheckboxClick += OnStarCheckboxClick;
        }

        // If the item is missing, no character is created and the name label is left empty.
        BaseItem characterItem = PrefabData<ItemManager>.Instance.GetItem(381);
        if (characterItem != null)
        {
            CharacterUtility.CreateCharacterHalf(m_CharacterAnchor, characterItem.m_itemId);
        }
        m_CharacterName.text = characterItem != null ? LocMan.GetStr(characterItem.m_itemNameKey) : string.Empty;

        // Clicking the first star with false unchecks every star, so the window opens with zero
        // stars and the rate button hidden.
        OnStarCheckboxClick(m_Stars[0], false);
    }

    /// <summary>
    /// Stars before the clicked one are checked, the clicked one takes arg2, and later ones are
    /// unchecked. With five stars, clicking the third with true leaves stars 0 to 2 checked and
    /// stars 3 and 4 unchecked.
    /// </summary>
    private void OnStarCheckboxClick(UICheckbox arg1, bool arg2)
    {
        bool selecting = true;
        for (int i = 0; i < m_Stars.Count; i++)
        {
            if (selecting)
            {
                if (arg1 == m_Stars[i])
                {
                    m_Stars[i].isChecked = arg2;
                    selecting = false;
                }
                else
                {
                    m_Stars[i].isChecked = selecting;
                }
            }
            else
            {
                m_Stars[i].isChecked = selecting;
            }
        }

        UpdateRateButton();
    }

    private void UpdateRateButton()
    {
        bool anyStarSelected = false;
        foreach (var star in m_Stars)
        {
            if (star.isChecked)
            {
                anyStarSelected = true;
                break;
            }
        }

        if (anyStarSelected)
        {
            m_RateButtonSprite.spriteName = "green_button";
            m_RateButton.gameObject.SetActive(true);
        }
        else
        {
            m_RateButtonSprite.spriteName = "grey_button";
            m_RateButton.gameObject.SetActive(false);
        }
    }

    private void OnRateButtonClick(UIBaseControl obj)
    {
        // More than three checked stars takes the store path; any lower count goes to the comment
        // window.
        int selectedCount = m_Stars.Count(x => x.isChecked);

        if (selectedCount > 3)
        {
            GameConfig gameConfig = GameConfig.GetActiveConfig();
            // Feedback is queued and the window closed before the link opens, and an empty link is
            // simply not opened.
            CreateFeedbackCommand();
            Close();

			string url = string.Empty;

            url = gameConfig.AppStoreLink;
            
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }
        else
        {
            Close();
            // The star count is the window context. This path queues no feedback command here.
            WindowsManager.Instance.OpenWindow("UICommentGameWindow", selectedCount, true, false);
        }
    }

    private void CreateFeedbackCommand()
    {
        // Sends the checked-star count with an empty comment text.
        SaveFeedbackCommand command = new SaveFeedbackCommand(m_Stars.Count(x => x.isChecked), string.Empty);
        ServerCommandTransport.Instance.EnqueueCommand(command);
    }

    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        // The count sent here can be zero if no star is checked.
        CreateFeedbackCommand();
        Close();
    }

    #region ITestScriptEntity implementation

    /// <summary>
    /// Only ButtonClose is handled: the event id's string value is sent as a message to the close
    /// button. The method returns false in every case.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonClose)
        {
            m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
        }

        return false;
    }

    #endregion
}
