/*
 * Swaps the target sprite to the one configured for a given State and resizes it to the sprite's
 * pixel size. It does nothing when no target sprite is assigned.
 */
using UnityEngine;

public class UIUpgradeButton : UIBaseButton 
{
    public UISprite m_target;   
    public UITexture m_icon;
    public string m_normalSprite;
    public string m_upgradeSprite;
    public string m_speedUpSprite;
    public string m_disabledSprite;

    public void SetState(State state)
    {
        if(m_target!=null)
        {
            if(state == State.Normal)
            {
                m_target.spriteName = m_normalSprite;
            }
            else if(state == State.Upgrade)
            {
                m_target.spriteName = m_upgradeSprite;
            }
            else if(state == State.SpeedUp)
            {
                m_target.spriteName = m_speedUpSprite;
            }
            else if(state == State.Disabled)
            {
                m_target.spriteName = m_disabledSprite;
            }       
            // Called for every state, so the sprite always ends up at the new sprite's native
            // size.
            m_target.MakePixelPerfect();
        }
    }

    public enum State
    {
        Normal,
        Upgrade,
        SpeedUp,
        Disabled
    }
}
