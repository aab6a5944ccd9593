/*
 * Empty abstract base type. Button events pass their sender as this type.
 */
using UnityEngine;

public abstract class UIBaseControl : MonoBehaviour
{
}
