/*
 * Displays one item as a name label, an amount label and a texture, and switches between a default
 * and a gold background. Init fills only the widgets that are assigned, passing the item id to the
 * image as its texture id.
 */
using UnityEngine;

public class UIItemView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_itemName;
	[SerializeField]
	private UIBaseImage m_itemTexture;
	[SerializeField]
	private UILabel m_itemAmount;
	[SerializeField]
	private GameObject m_DefaultBackground;
	[SerializeField]
	private GameObject m_GoldBackground;
	[SerializeField]
	private GameObject m_EmitObject;

	public BaseItem Item { get; set; }

	public int Amount { get; set; }

	public GameObject EmitObject
	{
		get
		{
			return this.m_EmitObject;
		}
	}

	public void Init(string itemName, int itemId, string itemAmount)
	{
		if (this.m_itemName != null)
		{
			this.m_itemName.text = itemName;
		}
		if (this.m_itemAmount != null)
		{
			this.m_itemAmount.text = itemAmount;
		}
		if (this.m_itemTexture != null)
		{
			this.m_itemTexture.TextureId = itemId;
		}
	}

	public void SetBackgroundType(UIItemView.BackgroundType backgroundType)
	{
		if (this.m_DefaultBackground)
		{
			// Each background is shown only when its own type is selected, so exactly one is
			// active when both are assigned.
			this.m_DefaultBackground.SetActive(backgroundType == UIItemView.BackgroundType.Default);
		}
		if (this.m_GoldBackground)
		{
			this.m_GoldBackground.SetActive(backgroundType == UIItemView.BackgroundType.Gold);
		}
	}

	public enum BackgroundType
	{
		Default,
		Gold
	}
}
