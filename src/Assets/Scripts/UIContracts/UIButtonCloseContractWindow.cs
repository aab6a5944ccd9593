/*
 * Has an empty OnClick method, so a click that reaches this component does nothing.
 */
using UnityEngine;
using Drameren;

public class UIButtonCloseContractWindow : MonoBehaviour
{
    void OnClick()
    {
    }
}
