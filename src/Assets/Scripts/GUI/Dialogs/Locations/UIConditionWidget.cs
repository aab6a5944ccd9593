using UnityEngine;

// A widget that shows a location's victory condition.
public abstract class UIConditionWidget : MonoBehaviour
{
    public abstract void Init(Location location);
}
