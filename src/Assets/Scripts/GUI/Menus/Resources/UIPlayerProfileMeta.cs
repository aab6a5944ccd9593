/*
 * Shows a PlayerProfileMetadata summary: the last change time, the level, and experience with a
 * progress bar toward the next level; null data clears the labels.
 */
using UnityEngine;

public class UIPlayerProfileMeta : MonoBehaviour 
{
    public UISprite m_ExpProgressSprite;
    public UILabel m_ExpLabel;
    public UILabel m_LevelLabel;
    public UILabel m_TimeLabel;

    private PlayerProfileMetadata m_Data;
    public PlayerProfileMetadata Data
    {
        get { return m_Data; }
        // Assigning the value already held does not redraw; call Refresh for that.
        set
        {
            if (m_Data != value)
            {
                m_Data = value;
                Refresh();
            }
        }
    }

    public void Refresh()
    {
        if (m_Data != null)
        {
            m_TimeLabel.text = Drameren.Tools.UnixTimeStampToDateTime(m_Data.LastChangeTimestamp).ToString();
            var levelData = PlayerProfileManager.Instance.FindPlayerLevelDataForExp(m_Data.Experience);
            if (levelData != null)
            {
                // Levels above 2048 are shown as 2048. Progress toward the next level appears only
                // when that level exists and is within the cap; otherwise only the experience
                // shows, with a full bar. Example: experience 150 and a next level needing 200
                // show "150/200" with fill 0.75.
                const int levelCap = 2048;
                int currentLevel = Mathf.Min(levelData.m_level, levelCap);
                m_LevelLabel.text = currentLevel.ToString();
                var nextLevelData = PlayerProfileManager.Instance.FindPlayerLevelDataForLevel(levelData.m_level + 1);
                if (nextLevelData != null && nextLevelData.m_level <= levelCap)
                {
                    m_ExpLabel.text = string.Format("{0}/{1}", m_Data.Experience, nextLevelData.m_experience);
                    m_ExpProgressSprite.fillAmount = Mathf.Clamp01((float)m_Data.Experience / nextLevelData.m_experience);
                }
                else
                {
                    m_ExpLabel.text = string.Format("{0}", m_Data.Experience);
                    m_ExpProgressSprite.fillAmount = 1;
                }
            }
            else
            {
                // Here the progress fill keeps its previous value, as it also does when Data is
                // null.
                m_LevelLabel.text = "0";
                m_ExpLabel.text = m_Data.Experience.ToString();
            }
        }
        else
        {
            m_TimeLabel.text = string.Empty;
            m_ExpLabel.text = string.Empty;
            m_LevelLabel.text = string.Empty;
        }
    }
}
