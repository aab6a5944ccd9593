/*
 * Builds a map quarter from a window opened with a MapQuarterLogic context. OnOpened places the
 * window over the quarter on screen by projecting through the main camera into window space. It
 * then fills the caption, the cost list and the produced resource, and hooks the close and build
 * buttons, which OnClosed unhooks. Building asks the quarter for permission, passing a retry of
 * the same click, and then starts it and closes. ShowBuildGuide shows the build button's guide
 * only for a listed quarter.
 */
using System;
using Flurry;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using Utils;

public class UIMapQuarterBuildWindow : UIBaseWindow, IDefaultButtonContainer
{
	[SerializeField] private UIBaseButton m_closeButton;
	[SerializeField] private UIAllignedGridPlus m_resourceList;
	[SerializeField] private UIBaseButton m_buildButton;

	[SerializeField] private UISlicedTiledSprite m_background;
	[SerializeField] private UIBaseImage m_productionResourceIcon;
	[SerializeField] private UILabel m_productionResourceLabel;
	[SerializeField] private Transform m_resizeBackground;
    [SerializeField] private List<UIResizer> m_resizeObjects;
	[SerializeField] private GameObject m_Time;
	[SerializeField]
	private UIWindowCaption m_windowCaption;
    [SerializeField]
    private UILabel m_resources_info_label;
	private Vector3 m_baseBackgroundSize;

	public MapQuarterLogic Quarter { get; private set; }

	public UIBaseButton DefaultButton { get { return m_buildButton; } }

	protected override void OnOpened(object context)
	{
		// Any context that is not a MapQuarterLogic leaves Quarter null.
		Quarter = context as MapQuarterLogic;
		// Baseline scale that CreateResourceList grows from when the cost list needs more rows.
		m_baseBackgroundSize = m_resizeBackground.localScale;

		if (m_windowCaption != null) 
		{
			m_windowCaption.SetText(LocMan.GetStr(Quarter.ItemData.m_itemNameKey));
		}

        if (m_resources_info_label != null)
        {
            m_resources_info_label.text = LocMan.GetStr("build_mine_resources_info_label");
        }

		m_closeButton.OnButtonClick += OnCloseButtonClick;

		m_buildButton.OnButtonClick += OnBuildButtonClick;

		Vector3 screenSpaceVector = GameManager.Instance.MainCamera.WorldToScreenPoint(Quarter.transform.position);
		Vector3 sceneSpaceVector = WindowCamera.ScreenToWorldPoint(screenSpaceVector);

		transform.position = new Vector3(sceneSpaceVector.x, sceneSpaceVector.y, transform.position.z);

		CreateResourceList();

		m_productionResourceIcon.TextureId = Quarter.ItemData.m_resourceItemId;
		ResourceItem item = PrefabData<ItemManager>.Instance.GetItem(Quarter.ItemData.m_resourceItemId) as ResourceItem;
        Debug.Log("UIMapQuarterBuildWindow: Building quarter for resource type "+Quarter.ItemData.m_resourceItemId.ToString());
		if (item == null)
		{
			m_productionResourceLabel.text = "wrong resourceId";
		}
		else
		{
			m_productionResourceLabel.text = LocMan.GetStr(item.m_itemNameKey);
		}

		// NGUI sends input that hits no collider to this window.
		UICamera.fallThrough = gameObject;
	}

	protected override void OnClosed()
	{
		m_closeButton.OnButtonClick -= OnCloseButtonClick;
		m_buildButton.OnButtonClick -= OnBuildButtonClick;
	}

	/// <summary>
	/// The clock with the delivery time goes into m_Time. Then gold is added if the real price is
	/// positive, silver if the game price is positive, and each priced item with a positive amount.
	/// The count of entries drives how much the background grows.
	/// </summary>
	private void CreateResourceList()
	{
		Drameren.Tools.DestroyAllChildren(m_resourceList.transform);

		Drameren.Tools.DestroyAllChildren(m_Time.transform);
		var time = Drameren.Tools.CreateResourceItem(m_Time, "ResourceItem");
		time.Init(UIResourceItem.CLOCK, Quarter.ItemData.m_deliveryTime);

		int maxPerElement = 0;
		
		if (Quarter.ItemData.m_priceReal > 0)
		{
			var goldRes = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
			goldRes.Init(UIResourceItem.GOLD, Quarter.ItemData.m_priceReal);
			maxPerElement++;
		}
		
		if (Quarter.ItemData.m_priceGame > 0)
		{
			var goldRes = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
			goldRes.Init(UIResourceItem.SILVER, Quarter.ItemData.m_priceGame);
			maxPerElement++;
		}
		
		// The button uses the gold sprite whenever there is a real-money price.
		m_buildButton.GetComponentInChildren<UISprite>().spriteName = Quarter.ItemData.m_priceReal>0?"gold_button":"blue_button";
		
		foreach (var resourcesItem in Quarter.ItemData.m_priceItems)
		{
			if (resourcesItem.m_Amount > 0)
			{
				var goldRes = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
				goldRes.Init(resourcesItem.m_ItemId, resourcesItem.m_Amount);
				maxPerElement++;
			}
		}

		// The background grows by one cell height per row beyond the first. With 3 per line, 7
		// entries give counter 2.33, main 2 and a nonzero fraction, so it adds 2 rows. 6 entries
		// give main 2 and no fraction, so it adds 1 row.
		if (maxPerElement > m_resourceList.maxPerLine)
		{
			var counter = (float)maxPerElement/m_resourceList.maxPerLine;
            float main = (int)counter;
			float fractional = counter - main;

			m_resizeBackground.localScale = new Vector3(m_baseBackgroundSize.x, m_baseBackgroundSize.y + m_resourceList.cellHeight*(main - (fractional > 0 ? 0 : 1)), m_baseBackgroundSize.z);
            for (int i = 0; i < m_resizeObjects.Count<UIResizer>(); i++)
            {
                m_resizeObjects[i].UpdateSize();
            }
		}

		
	
		m_resourceList.Reposition();
	}
	
	private UIUpgradePanelBigResourceItem AddBigResourceItemToList()
	{
		var go = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/UpgradePanelTinyResourceItem") as GameObject;
		var item = Drameren.Tools.Instantiate(go, m_resourceList.gameObject);
		
		var res = item.GetComponent<UIUpgradePanelBigResourceItem>();
		
		return res;
	}
	
	private void CloseWindow()
	{
		Close();
	}

	private void OnCloseButtonClick(UIBaseControl obj)
	{
		ActionQueue.CancelActionQueue();
		CloseWindow();
	}

	
	private void OnBuildButtonClick(UIBaseControl obj)
	{
		// The quarter gets a callback that repeats this click. When it returns false, nothing
		// starts now.
		if (Quarter.CheckStartBuilding(()=>OnBuildButtonClick(obj)) == false)
		{
			return;
		}

		Quarter.StartBuilding();
		CloseWindow();
	}

    public void ShowBuildGuide(int[] SendedIDs)
    {
        // When this quarter's ID is not among SendedIDs, the action queue is cancelled instead of
        // showing the guide.
        if (!SendedIDs.Contains<int>(Quarter.ID))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        var guide = m_buildButton.GetComponent<BaseGuide>();
        if (guide != null)
        {
            guide.ShowGuide();
        }
     
    }
}
