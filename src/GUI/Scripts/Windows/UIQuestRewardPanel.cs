/*
 * Shows one reward as an icon chosen by texture id, with its amount as text.
 */
using UnityEngine;

public class UIQuestRewardPanel : MonoBehaviour
{
    [SerializeField]
    private UIBaseImage m_Image;

    [SerializeField]
    private UILabel m_AmountLabel;

    public void Display(int textureId, int amount)
    {
        m_Image.TextureId = textureId;
        m_AmountLabel.text = amount.ToString();
    }
}
