using UnityEngine;

/// <summary>
/// Лес на клетке карты: обычный или прореженный (рядом с постройкой).
/// </summary>
public class ForestView : MonoBehaviour
{
    public int m_TileId;
    public GameObject m_BaseForest;
    public GameObject m_SecondForest;

    public void EnableBaseForest()
    {
        SetSecond(false);
    }

    public void EnableSecondForest()
    {
        SetSecond(true);
    }

    private void SetSecond(bool second)
    {
        if (m_BaseForest != null) m_BaseForest.SetActive(!second);
        if (m_SecondForest != null) m_SecondForest.SetActive(second);
    }
}
