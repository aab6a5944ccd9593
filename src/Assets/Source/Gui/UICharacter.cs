/*
 * Abstract base whose subclasses display a character from an integer item id.
 */
using UnityEngine;

public abstract class UICharacter : MonoBehaviour
{
	public abstract void Display(int characterItemId);
}
