using UnityEngine;

/// The tutorial speech bubble: a character and a text, put at one of the screen anchors.
public class TutorialMessage : MonoBehaviour
{
    [SerializeField] private GameObject m_Content;
    [SerializeField] private UILabel m_MessageLabel;
    [SerializeField] private Transform m_CharacterAnchor;
    /// Local position of the content for each TutorialMessageAnchor (by its number).
    [SerializeField] private Vector3[] m_AnchorPositions = new Vector3[0];

    private GameObject m_Character;
    private int m_CharacterId;

    public void Show(int characterId, string message, TutorialMessageAnchor anchor)
    {
        if (m_Character == null || m_CharacterId != characterId)
        {
            DestroyCharacter();
            m_CharacterId = characterId;
            if (m_CharacterAnchor != null)
            {
                m_Character = CharacterUtility.CreateCharacterHalf(m_CharacterAnchor, characterId);
            }
        }
        if (m_MessageLabel != null)
        {
            m_MessageLabel.text = message;
        }
        if (m_Content != null)
        {
            if ((int)anchor < m_AnchorPositions.Length)
            {
                m_Content.transform.localPosition = m_AnchorPositions[(int)anchor];
            }
            m_Content.SetActive(true);
        }
    }

    public void Hide()
    {
        DestroyCharacter();
        if (m_Content != null)
        {
            m_Content.SetActive(false);
        }
    }

    private void DestroyCharacter()
    {
        if (m_Character != null)
        {
            Destroy(m_Character);
            m_Character = null;
        }
    }
}
