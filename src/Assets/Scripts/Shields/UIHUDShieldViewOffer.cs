using UnityEngine;

// The shield of an offer or a bank event: up to five text lines, an item picture and a background.
public class UIHUDShieldViewOffer : UIHUDShieldView
{
	public UILabel[] m_Labels = new UILabel[0];
	public UIBaseImage m_Image;
	public UITexture m_Background;

	public void FillLabels(params string[] texts)
	{
		for (int i = 0; i < m_Labels.Length; i++)
		{
			if (m_Labels[i] != null)
			{
				m_Labels[i].text = i < texts.Length ? texts[i] : string.Empty;
				m_Labels[i].gameObject.SetActive(!string.IsNullOrEmpty(m_Labels[i].text));
			}
		}
	}

	public void SetImage(int textureId)
	{
		if (m_Image != null)
		{
			m_Image.gameObject.SetActive(textureId != 0);
			m_Image.TextureId = textureId;
		}
	}

	public void SetBackground(string texturePath)
	{
		if (m_Background != null)
		{
			m_Background.mainTexture = Resources.Load(texturePath) as Texture;
		}
	}
}
