// The shield of a social network: its button and whether it waves for attention.
public class UIHUDShieldViewSocial : UIHUDShieldView
{
	public bool Animated { get; private set; }

	public void SetAnimation(bool animated)
	{
		Animated = animated;
	}
}
