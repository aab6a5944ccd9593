/*
 * Holds inspector-assigned label and image arrays for one UI element.
 */
using UnityEngine;

public class UIEventType : MonoBehaviour
{
    public UILabel[] Labels;
    public UIBaseImagePlus[] Images;
}
