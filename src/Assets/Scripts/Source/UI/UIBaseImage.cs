/*
 * Puts a texture from ImageManager, chosen by numeric id and TextureType, on the sibling UITexture
 * and hands it back to the manager when it is replaced or when the component is disabled. Setting
 * a new TextureId reloads the texture. With CacheTextures on, the outgoing texture goes into a
 * dictionary instead of being released, and the whole dictionary is released on disable or when
 * caching is turned off. An id of 0 means no image: Awake clears the texture and OnEnable skips
 * loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBaseImage : UIBaseControl
{
	public UnityEngine.Color Color
	{
		get
		{
			return m_UiTexture.color;
		}
		set
		{
			m_UiTexture.color = value;
		}
	}
	
	[SerializeField]
	private bool m_CacheTextures = false;
	
	[SerializeField]
	private int m_TextureId = 0;
	
	[SerializeField]
	private TextureType m_TextureType = TextureType._64;
	
	[SerializeField]
	private bool m_PixelPerfect = false;
	
	private UITexture m_UiTexture = null;
	
	private Dictionary<int, Texture> m_CachedTextures = null;

	private Texture m_Texture = null;
	
	public bool CacheTextures
	{
		get
		{
			return m_CacheTextures;
		}
		set
		{
			if (m_CacheTextures != value)
			{
				// Only switching caching off releases the cache. Switching it on keeps whatever is
				// already held.
				if (m_CacheTextures)
				{
					ReleaseCachedTextures();
				}
				
				m_CacheTextures = value;
			}	    
		}
	}
	
	public TextureType TextureType
	{
		get
		{
			return m_TextureType;
		}
	    set
	    {
	    	m_TextureType = value;
	    }
	}
	
	public int TextureId
    {
    	get
    	{
    		return m_TextureId;
    	}
    	set
    	{
    		if (m_TextureId != value)
    		{
    			m_TextureId = value;
    			UpdateTexture();
    		}
    	}
    }
	
	private void Awake()
	{
		m_UiTexture = GetComponent<UITexture>();
		if (m_TextureId == 0)
		{
			m_UiTexture.mainTexture = null;
		}
	}
	
	private void OnEnable()
	{
		if (m_TextureId != 0)
		{
			UpdateTexture();
		}
	}
	
	private void OnDisable()
	{
		ReleaseTexture();
		ReleaseCachedTextures();
	}

	private void UpdateTexture()
	{
		ImageManager imageManager = ImageManager.Instance;
		// Without an ImageManager nothing is loaded. The new id stays stored and is applied on the
		// next OnEnable.
		if (imageManager == null)
		{
			return;
		}
		
		// With caching on, the outgoing texture is kept in the dictionary rather than returned to
		// the manager right away.
		if (m_CacheTextures)
		{
			CacheTexture();
		}
		else
		{
			ReleaseTexture();
		}
		
		m_Texture = imageManager.GetTexture(m_TextureId, this.TextureType);
		
		if (m_UiTexture != null)
		{
			m_UiTexture.mainTexture = m_Texture;
			
			if (m_PixelPerfect)
			{
				MakePixelPerfect();
			}
		}
	}
	
	public void MakePixelPerfect()
	{
		// m_UiTexture is assigned in Awake, so this must not be called before Awake.
		m_UiTexture.MakePixelPerfect();
	}
	
	private void CacheTexture()
	{
		if (m_Texture != null)
		{
			if (m_CachedTextures == null)
			{
				m_CachedTextures = new Dictionary<int, Texture>(1);
			}
			
			m_CachedTextures[m_TextureId] = m_Texture;
		}
	}
	
	private void ReleaseTexture()
	{
		if (m_Texture == null)
		{
			return;
		}
		
		ImageManager imageManager = ImageManager.Instance;
		if (imageManager == null)
		{
			return;
		}
		
		// After the texture is handed back, the widget is cleared too, so it never shows a
		// released texture.
		imageManager.ReleaseTexture(m_Texture);
		m_Texture = null;
		
		if (m_UiTexture != null)
		{
			m_UiTexture.mainTexture = m_Texture;
		}
	}
	
	private void ReleaseCachedTextures()
	{
		if (m_CachedTextures == null)
		{
			return;
		}
        
        ImageManager imageManager = ImageManager.Instance;
		// If ImageManager is gone, the cache is left intact rather than cleared without being
		// released.
		if (imageManager == null)
		{
			return;
		}
		
		foreach (var value in m_CachedTextures.Values)
		{
            imageManager.ReleaseTexture(value);
		}
		
		m_CachedTextures.Clear();
	}
}
