using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Additional functionality for quarter sprites
/// </summary>
public class QuarterViewEx : QuarterView
{
    [Serializable]
    public class QuarterViewExData
    {
        public UITexturePlus m_Texture;
        public List<SpriteViewExData> m_SpriteViewExData = new List<SpriteViewExData>();
    }

    [Serializable]
    public class SpriteViewExData
    {
        public QuarterState m_QuarterState;
        public string m_SpriteName;
    }

    [SerializeField] private List<QuarterViewExData> m_AdditionalSprites = new List<QuarterViewExData>();
    [SerializeField] private List<SpriteViewExData> m_SpriteViewExData = new List<SpriteViewExData>();

    protected override void ChangeSprite()
    {
        // The first entry whose state matches the quarter state wins. With no match, the base
        // sprite logic runs instead.
        SpriteViewExData item = m_SpriteViewExData.FirstOrDefault(x => x.m_QuarterState == m_quarterData.State);
        if (item == null)
        {
            base.ChangeSprite();
        }
        else
        {
            SetQuarterTexture(item.m_SpriteName);
            UpdateCityLabel();
        }
        // Each additional texture with no entry for the current state is cleared, so a sprite from
        // an earlier state never stays visible.
        foreach (QuarterViewExData ef in m_AdditionalSprites)
        {
            // if sprite data not exists, then set empty sprite
            string spriteName = string.Empty;
            SpriteViewExData sed = ef.m_SpriteViewExData.FirstOrDefault(x => x.m_QuarterState == m_quarterData.State);
            if (sed != null)
            {
                spriteName = sed.m_SpriteName;
            }
            SetTexture(ef.m_Texture, spriteName);
        }
    }

    /// <summary>
    /// set UITexturePlus texture by name
    /// </summary>
    /// <param name="texture">texture for set</param>
    /// <param name="spriteName">sprite name in storage for sprite (folder quarters). If empty, then empty texture will be set</param>
    private void SetTexture(UITexturePlus texture, string spriteName)
    {
        // A texture slot left unassigned is skipped.
        if (texture == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(spriteName))
        {
            texture.TextureName = string.Empty;
            return;
        }

        // The path is built per platform, for example "Textures/Quarters/<platform>/<spriteName>".
        string spriteNameFinal = string.Format("{0}/{1}", tk2dSystem.CurrentPlatform, spriteName);
        string spritePath = "Textures/Quarters/" + spriteNameFinal;
        texture.TextureName = spritePath;
    }
}
