/*
 * Hides the city screen through the game manager when this object is clicked.
 */
using UnityEngine;

public class UICloseCityScreen : MonoBehaviour
{
    private void OnClick()
    {
        GameManager.Instance.HideCityScreen();
    }
}
