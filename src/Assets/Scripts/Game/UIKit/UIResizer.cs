using UnityEngine;

/// <summary>
/// Resize UI renderer object to fit the size of specified source widget
/// This script should be used in pair with some renderer (e. g. UISlicedSprite) or RendredRect script
/// </summary>
[ExecuteInEditMode]
public class UIResizer : MonoBehaviour 
{
	/// <summary>
	/// Content source widget, from wich we should take the size
	/// </summary>
	[SerializeField]
	private UIWidget m_contentSource;

	/// <summary>
	/// Flag, indicating width of renderer should be changed
	/// </summary>
	[SerializeField]
	private bool m_resizeWidth;

	/// <summary>
	/// Flag, indicating height of renderer should be changed
	/// </summary>
	[SerializeField]
	private bool m_resizeHeight;

	/// <summary>
	/// Width and height, added to content size
	/// </summary>
	[SerializeField]
	private Vector2 m_borderSize;

	/// <summary>
	/// Minumum size of renderer
	/// </summary>
	[SerializeField]
	private Vector2 m_minSize;

	#region Unity callbacks

	// Unity callback - initial size update
	private void Start()
	{
		// Sizing runs only at Start, in edit mode too. Call UpdateSize again after the content
		// changes.
		this.UpdateSize();
	}
	
	#endregion

	/// <summary>
	/// Updates the size.
	/// </summary>
	public void UpdateSize()
	{
		if (this.m_contentSource != null)
		{
			Transform sourceTransform = this.m_contentSource.cachedTransform;
			Vector3 sourceScale = sourceTransform.localScale;
			Vector3 sourceSize = (Vector3)this.m_contentSource.relativeSize;

			Transform parentTransform = this.transform;
			Vector3 scale = parentTransform.localScale;

			if (this.m_resizeWidth == true)
			{
				// Content size is scaled by the source transform, and the border is added on both
				// sides. For example, relative size 1 with scale 120 and border 8 gives 136. With
				// a minimum of 150, the result is 150.
				scale.x = (sourceSize.x * sourceScale.x) + (this.m_borderSize.x * 2.0f);
				scale.x = Mathf.Max(scale.x, this.m_minSize.x);
			}

			if (this.m_resizeHeight == true)
			{
				scale.y = (sourceSize.y * sourceScale.y) + (this.m_borderSize.y * 2.0f);
				scale.y = Mathf.Max(scale.y, this.m_minSize.y);
			}

			// The size is applied as local scale. Axes whose flag is off keep their current scale.
			parentTransform.localScale = scale;
		}
	}
}
