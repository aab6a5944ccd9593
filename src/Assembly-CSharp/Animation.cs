using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the target component with the animations is disabled
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0, the default for an unset field.
		/// </summary>
		DoNothing,
		EnableThenPlay,
	}

	/// <summary>
	/// What to do with the target game object when the tween finishes
	/// </summary>

	public enum DisableCondition
	{
		DoNotDisable,
		DisableAfterForward,
		/// <summary>
		/// Value -1 mirrors Direction.Reverse, just as DisableAfterForward is 1 like
		/// Direction.Forward, and DoNotDisable is 0 like Toggle.
		/// </summary>
		DisableAfterReverse = -1,
	}

	/// <summary>
	/// Tween direction.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// What to do when something happens to the trigger.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
