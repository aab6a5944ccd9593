/*
 * Shows three large images of a character item and owns the textures behind them. Assigning a
 * different CharacterItem releases the old textures through ImageManager before loading the new
 * ones. Destroying the panel releases them as well.
 */
using UnityEngine;

public class UILargeCharacterPanel : MonoBehaviour 
{
    [SerializeField]
    private UITexture m_TopImage;

    [SerializeField]
    private UITexture m_LeftImage;

    [SerializeField]
    private UITexture m_RightImage;

    private CharacterItem m_CharacterItem;

    private Texture m_TopTexture;

    private Texture m_LeftTexture;

    private Texture m_RightTexture;

    public CharacterItem CharacterItem
    {
        get
        {
            return m_CharacterItem;
        }
        set
        {
            // Assigning the same value does nothing, so the current character's textures are
            // neither released nor reloaded.
            if (m_CharacterItem != value)
            {
                // Release runs before the new item is stored, so ImageManager gets back exactly
                // the textures loaded for the previous item.
                ReleaseTextures();
                m_CharacterItem = value;
                LoadTextures();
            }
        }
    }

    void OnDestroy()
    {
        ReleaseTextures();    
    }

    private void LoadTextures()
    {
        if (CharacterItem != null)
        {
            var imageManager = ImageManager.Instance;
            if (imageManager != null)
            {
                int itemId = CharacterItem.m_itemId;

                // Each GetTexture here is paired with a ReleaseTexture in ReleaseTextures.
                m_TopTexture = imageManager.GetTexture(itemId, TextureType._large_0);
                m_LeftTexture = imageManager.GetTexture(itemId, TextureType._large_1);
                m_RightTexture = imageManager.GetTexture(itemId, TextureType._large_2);

                m_TopImage.mainTexture = m_TopTexture;
                m_LeftImage.mainTexture = m_LeftTexture;
                m_RightImage.mainTexture = m_RightTexture;
            }
        }
    }

    private void ReleaseTextures()
    {
        var imageManager = ImageManager.Instance;
        // Without an ImageManager, nothing is released and the fields keep their textures.
        if (imageManager != null)
        {
            imageManager.ReleaseTexture(m_TopTexture);
            imageManager.ReleaseTexture(m_LeftTexture);
            imageManager.ReleaseTexture(m_RightTexture);

            m_TopTexture = null;
            m_LeftTexture = null;
            m_RightTexture = null;

            // The images are cleared so they do not keep showing released textures.
            m_TopImage.mainTexture = m_TopTexture;
            m_LeftImage.mainTexture = m_LeftTexture;
            m_RightImage.mainTexture = m_RightTexture;
        }
    }
}
