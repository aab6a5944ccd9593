/*
 * Forwards a click on this object to GameManager.Instance.ClearProfile; Start and Update are
 * empty.
 */
using UnityEngine;

public class ButtonClearProfile : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnClick()
	{
		GameManager.Instance.ClearProfile();
	}
}
