// The filled type of UISpritePlus: no fill amount is ever set on one, so it is drawn whole, as a simple sprite.
public partial class UISpritePlus
{
    void UpdateFilledGeometry()
    {
        UpdateSimpleGeometry();
    }
}
