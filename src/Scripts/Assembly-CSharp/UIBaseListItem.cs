/*
 * Shows a texture looked up by id together with a text label, and tolerates either reference being
 * unassigned. Each texture fetched from ImageManager is kept in a per-instance cache so that
 * switching back to an id costs no new fetch, and the whole cache is handed back to ImageManager
 * when the object is destroyed.
 */
using Dependencies.Logger;
using System.Collections.Generic;
using UnityEngine;

public class UIBaseListItem : MonoBehaviour
{
	[SerializeField] private UITexture m_Image;
	[SerializeField] private UILabel m_Label;

	private Dictionary<int, Texture> m_CachedTextures = new Dictionary<int, Texture>();
	/// <summary>
	/// int.MinValue marks "no texture yet", so the first assignment of any other id always loads.
	/// </summary>
	private int m_TextureId = int.MinValue;

	public int TextureId
	{
		get { return m_TextureId; }
		set
		{
			// Skips both the lookup and the reassignment when the id does not change.
			if (m_TextureId == value) return;
			m_TextureId = value;

			Texture cachedTexture = null;
			if (!m_CachedTextures.TryGetValue(m_TextureId, out cachedTexture))
			{
				var imageManager = ImageManager.Instance;
				if (imageManager != null)
				{
					cachedTexture = imageManager.GetTexture(m_TextureId);
				}
				// The result is cached even when it is null (for example, with no ImageManager),
				// so later assignments of that id do not try the fetch again.
				m_CachedTextures[m_TextureId] = cachedTexture;
			}

			if (m_Image != null)
			{
				m_Image.mainTexture = cachedTexture;
			}
		}
	}
	public string Text
	{
		get { return (m_Label == null) ? string.Empty : m_Label.text; }
		set
		{
			if (m_Label != null)
			{
				m_Label.text = value;
			}
		}
	}
	public Color TextColor
	{
		get { return (m_Label == null) ? Color.white : m_Label.color; }
		set
		{
			if (m_Label != null)
			{
				m_Label.color = value;
			}
		}
	}

	protected virtual void OnDestroy()
	{
		ReleaseCachedTextures();
	}

	/// <summary>
	/// Hands every cached texture back to the manager, then resets the id to the sentinel so that a
	/// later assignment reloads.
	/// </summary>
	private void ReleaseCachedTextures()
	{
		var imageManager = ImageManager.Instance;
		if (imageManager != null)
		{
			foreach (var texture in m_CachedTextures.Values)
			{
				imageManager.ReleaseTexture(texture);
			}
		}
		m_CachedTextures.Clear();
		m_TextureId = int.MinValue;
		if (m_Image != null)
		{
			m_Image.mainTexture = null;
		}
	}
}
