// Stand-in for NGUI (not rebuilt): a checkbox (or, with a radio root, one of a group of options)
// that a click toggles; tells its listeners when its state changes.
using System;
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public UISprite checkSprite;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	public OnStateChange onStateChange;
	public event Action<UICheckbox, bool> OnStateChangeAction;
	public event Action<UICheckbox, bool> OnCheckboxClick;

	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (!mStarted)
			{
				mChecked = startsChecked = value;
				return;
			}
			if (radioButtonRoot == null || value || optionCanBeNone) Set(value);
		}
	}

	void Awake()
	{
		mChecked = startsChecked;
	}

	void Start()
	{
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (!enabled) return;
		isChecked = !mChecked;
		if (OnCheckboxClick != null) OnCheckboxClick(this, mChecked);
	}

	void Set(bool state)
	{
		if (mChecked == state) return;
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		}
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		if (onStateChange != null) onStateChange(state);
		if (OnStateChangeAction != null) OnStateChangeAction(this, state);
	}
}
