/*
 * Debug window that opens a crate many times and tallies the drops in a grid of item panels.
 * OnOpened looks up the context's id and starts CollectAll only when that id names a CrateItem;
 * any other context leaves the grid empty. CreatePanel spawns one panel per item id, records it in
 * m_Dict and names it from a running counter so that names follow creation order.
 */
using Drameren;
using UnityEngine;
using System.Collections.Generic;

public partial class UICrateTest : UIBaseWindow
{
	public class Content
	{
		public int m_ID;

		public int m_Amount;
	}

	public GameObject m_Prefab;

	public UIGridPlus m_Grid;

	[SerializeField]
	private UIBaseButton m_closeButton;

	private Content m_Content;

	private int m_Counter;

	/// <summary>
	/// One panel per item id; CollectAll checks this map before creating a panel, because
	/// Dictionary.Add throws for an id that is already present.
	/// </summary>
	private Dictionary<int, UILargeItemPanel> m_Dict = new Dictionary<int, UILargeItemPanel>();

	/// <summary>
	/// Item ids that always get a panel, in this order, even if they never drop.
	/// </summary>
	private List<int> m_DetalIDs = new List<int>
	{
		3282,
		3280,
		3463,
		3281,
		3464,
		3467,
		3466,
		3465,
		3468,
		3469,
		3472,
		3471,
		3470,
		3475,
		3474,
		3476,
		3479,
		3477,
		3478,
		3480,
		3484,
		3483,
		3482,
		3481,
		3485
	};

	protected override void OnOpened(object context)
	{
		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_Content = (context as Content);
		if (m_Content != null)
		{
			BaseItem item = PrefabData<ItemManager>.Instance.GetItem(m_Content.m_ID);
			if (item != null)
			{
				CrateItem crateItem = item as CrateItem;
				if (crateItem != null)
				{
					StartCoroutine(CollectAll(crateItem));
				}
			}
		}
	}

	private void OnCloseButtonClick(UIBaseControl obj)
	{
		Close();
	}

	/// Opens the crate m_Content.m_Amount times, a crate a frame, and counts what drops: a panel for every detail, then one for each other item.
	private System.Collections.IEnumerator CollectAll(CrateItem crateItem)
	{
		Dictionary<int, int> amounts = new Dictionary<int, int>();
		foreach (int id in m_DetalIDs)
		{
			CreatePanel(id);
			amounts[id] = 0;
		}
		// The condition is checked on every pass, so no openings happen when the crate has no
		// complete rewards.
		for (int i = 0; i < m_Content.m_Amount && crateItem.m_completeRewards != null; i++)
		{
			// Each pass counts one CreateRandomRewardPay result as one opening and adds its
			// amounts to the running totals; e.g. drops of 3 and 5 of the same id show 8.
			foreach (ItemPrice drop in crateItem.m_completeRewards.CreateRandomRewardPay(1f, true))
			{
				if (!m_Dict.ContainsKey(drop.m_ItemId))
				{
					CreatePanel(drop.m_ItemId);
					amounts[drop.m_ItemId] = 0;
				}
				amounts[drop.m_ItemId] += drop.m_Amount;
				m_Dict[drop.m_ItemId].m_AmountLabels.text = amounts[drop.m_ItemId].ToString();
			}
			m_Grid.repositionNow = true;
			// Yielding once per opening spreads large counts over frames, so the labels update as
			// the totals grow.
			yield return null;
		}
	}

	private void CreatePanel(int id, int amount = 0)
	{
		GameObject obj = Object.Instantiate(m_Prefab);
		obj.transform.parent = m_Grid.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		// The name is the creation counter padded to six digits; e.g. the twelfth panel is
		// "000011".
		obj.name = m_Counter.ToString("000000");
		UILargeItemPanel component = obj.GetComponent<UILargeItemPanel>();
		component.Init(id, amount, false);
		component.m_AmountLabels.gameObject.SetActive(true);
		component.m_AmountLabels.text = amount.ToString();
		m_Dict.Add(id, component);
		m_Counter++;
	}
}
