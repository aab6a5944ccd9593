using UnityEngine;

// Lights a HUD button up under the pointer (drawing only; disabled where the button is out of use).
public class UIButtonHighlight : MonoBehaviour
{
}
