/*
 * Shows an AsyncTexture on this object's UITexture, or on its Renderer's material when there is no
 * UITexture, and falls back to m_DefaultTexture while no texture is available. Display releases
 * and unsubscribes from the previous AsyncTexture, then retains and subscribes to the new one and
 * draws its current texture. Later loads arrive through OnTextureChange. OnDestroy repeats the
 * release so that each Retain is matched.
 */
using UnityEngine;

public sealed class UIAsyncImage : MonoBehaviour
{
	public Texture2D m_DefaultTexture;
	
	private AsyncTexture _asyncTexture;
	
	private void OnDestroy()
	{
		if (_asyncTexture != null)
		{
			_asyncTexture.OnTextureChange -= OnAsyncTextureChanged;
			_asyncTexture.Release();
			_asyncTexture = null;
		}
	}
	
	public void Display(AsyncTexture asyncTexture)
	{
		// The old texture must be unsubscribed before Release, or a late change event could still
		// redraw this image.
		if (_asyncTexture != null)
		{
			_asyncTexture.OnTextureChange -= OnAsyncTextureChanged;
			_asyncTexture.Release();
			_asyncTexture = null;
		}
		
		_asyncTexture = asyncTexture;
		if (_asyncTexture != null)
		{
			_asyncTexture.Retain();
			_asyncTexture.OnTextureChange += OnAsyncTextureChanged;
		}
		
		if (_asyncTexture != null)
		{
			DisplayTexture(_asyncTexture.Texture);
		}
		else
		{
			DisplayTexture(null);
		}
	}
        
    private void OnAsyncTextureChanged(AsyncTexture sender)
    {
	    DisplayTexture(sender.Texture);
    }
    
    private void DisplayTexture(Texture2D texture)
    {
		UITexture uiTexture = GetComponent<UITexture>();
		if (uiTexture)
		{
			if (texture)
			{
				uiTexture.mainTexture = texture;
			}
			else
			{
				uiTexture.mainTexture = m_DefaultTexture;
			}
		}
    	else
		{
			Renderer renderer = GetComponent<Renderer>();
			if (renderer)
			{
				if (texture)
				{
					renderer.material.mainTexture = texture;
				}
				else
				{
					renderer.material.mainTexture = m_DefaultTexture;
				}
			}
		}
    }
}
