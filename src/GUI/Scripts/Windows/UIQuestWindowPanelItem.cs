/*
 * Panel entry for one quest: it shows the quest's character image and, when clicked, opens the
 * quest window unless the quest is in the Dialog category.
 */
using System;
using UnityEngine;

public class UIQuestHudPanelItem : MonoBehaviour
{
    [SerializeField]
    private UIBaseImagePlus m_CharacterImage;

    [SerializeField]
    private GameObject m_WarningMark;

    private Quest m_Quest;

    public Quest Quest
    {
        get
        {
            return m_Quest;
        }

        set
        {
            // Redraws only when a different quest is set; setting null leaves the old image in
            // place.
            if (m_Quest != value)
            {
                m_Quest = value;
                Refresh();
            }
        }
    }

    public event Action<UIQuestHudPanelItem> OnPanelClicked;

    private void OnQuestHighlightChanged(Quest arg1, bool arg2)
    {
    }

    private void Refresh()
    {
        if (Quest != null)
        {
            m_CharacterImage.TextureId = Quest.ItemData.m_CharacterItemId;
        }
    }

    private void OnClick()
    {
        if (Quest.ItemData.m_Category == QuestCategory.Dialog)
        {
            return;
        }

        // Passes the quest as the window's open context, which the quest window casts back to a
        // Quest.
        WindowsManager.Instance.OpenWindow("UIQuestWindow", Quest, true, false);
    }
}
