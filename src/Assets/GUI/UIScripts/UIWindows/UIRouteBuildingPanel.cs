/*
 * World-anchored panel that raises OnButtonClick with itself when it receives an OnClick message.
 */
using System;
using UnityEngine;

public class UIRouteBuildingPanel : UIWorldAnchor
{
    public event Action<UIRouteBuildingPanel>   OnButtonClick;

    private void OnClick()
    {
        if (OnButtonClick != null)
        {
            OnButtonClick(this);
        }
    }
}
