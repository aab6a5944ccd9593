/*
 * Component whose OnClick message handler is empty, so clicks on its object do nothing.
 */
using UnityEngine;

public class OnClickCloseWindow : MonoBehaviour 
{
	void OnClick () 
	{
	}
}
