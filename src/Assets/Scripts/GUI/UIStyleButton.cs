/*
 * ApplyStyle shows the content of each style whose name matches and hides every other style.
 * Entries without content are skipped, several entries with the same name all show, and an unknown
 * name hides them all.
 */
using UnityEngine;

public class UIStyleButton : UIBaseButton
{
    public const string RED_STYLE = "red";
    public const string GREEN_STYLE = "green";
    public const string BLUE_STYLE = "blue";
    public const string YELLOW_STYLE = "yellow";
    public const string GRAY_STYLE = "gray";

    [SerializeField] private Style[] m_Styles;

    public Style[] Styles { get { return m_Styles; } }

    public void ApplyStyle(string name)
    {
        for (int i = 0; i < m_Styles.Length; ++i)
        {
            if (m_Styles[i].m_Content)
                m_Styles[i].m_Content.SetActiveAndUpdateWidgets(m_Styles[i].m_Name == name);
        }
    }

    [System.Serializable]
    public class Style
    {
        public string m_Name;
        public GameObject m_Content;
    }
}
