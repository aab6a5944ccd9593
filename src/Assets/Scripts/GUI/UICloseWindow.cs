/*
 * Destroys the assigned window object when this object is clicked.
 */
using UnityEngine;

public class UICloseWindow : MonoBehaviour
{
    public GameObject m_window = null;

    private void OnClick()
    {
        Drameren.Tools.Destroy(m_window);
    }
}
