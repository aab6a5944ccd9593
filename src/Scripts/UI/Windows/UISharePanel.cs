using UnityEngine;

// The share strip of the reputation reward window (its sharing goes through the social plugins).
public class UISharePanel : MonoBehaviour
{
}
