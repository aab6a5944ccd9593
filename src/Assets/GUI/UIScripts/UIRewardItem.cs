/*
 * Fills one reward slot with an item's localized name, its count and its texture, and shows
 * "#ERROR" as the name when the id is unknown. Any label or texture widget left unassigned is
 * skipped.
 */
using UnityEngine;

public class UIRewardItem : MonoBehaviour
{
public UITexture m_texture;
public UILabel m_labelCount;
public UILabel m_labelName;
public void SetItem(int itemId,int count)
{
	var item=PrefabData<ItemManager>.Instance.GetItem(itemId);
	if(item==null)
	{
		if(m_labelName!=null)
		{
			m_labelName.text="#ERROR";
		}
		if(m_labelCount!=null)
		{
			m_labelCount.text=count.ToString();
		}
		SetTexture(null);
		return;
	}
	
	if(m_labelName!=null)
	{
		m_labelName.text=LocMan.GetStr (item.m_itemNameKey);
	}
	if(m_labelCount!=null)
	{
		m_labelCount.text=count.ToString();
	}
	
	SetTexture(ImageManager.Instance.GetTexture(itemId));
	
}
private void OnDestroy()
{
	SetTexture(null);
}
/// <summary>
/// Releases the texture currently shown back to ImageManager before assigning the new one, so both
/// reuse and destroy free it.
/// </summary>
private void SetTexture(Texture texture)
{
	if(m_texture==null)
	{
		return;
	}
	if (m_texture.mainTexture!=null)
	{
		ImageManager.Instance.ReleaseTexture(m_texture.mainTexture);
	}
	m_texture.mainTexture=texture;
}
}
