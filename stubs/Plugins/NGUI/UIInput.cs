// Stand-in for NGUI (not rebuilt): a text field; typed text arrives as OnInput messages.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (label != null) label.text = mText;
		}
	}

	void OnInput(string input)
	{
		text = mText + input;
	}
}
