/*
 * Presents a pending reputation leaderboard reward: the place, a preview of the city and the
 * payout. It hands the reward back to ReputationEventManager when the window is dismissed or
 * accepted. OnOpened reads the reward from ContextData and subscribes to sharing changes so the
 * accept label stays current. It then fills the grid through a coroutine and two Add helpers.
 * Either button path accepts the reward, and the accept path may also share a story. OnClosed
 * plays flying animations for the payout and unsubscribes.
 */
using UnityEngine;
using Drameren;
using CraftItems;

public class UIReputationRewardWindow : UIBaseWindow
{
	public class ContextData : WindowContext
	{
		public ServerPendingRewardReputationLeaderboard m_Reward;
		/// <summary>
		/// The context counts as valid only when it carries a reward.
		/// </summary>
		public override bool IsValid ()
		{
			return m_Reward != null;
		}
	}
	
	/// <summary>
	/// Prefix for place textures; the leaderboard place is appended, so place 2 gives
	/// Textures/Dynamic/RatingPlace_2.
	/// </summary>
	private const string m_Path = "Textures/Dynamic/RatingPlace_";
	[SerializeField]
	private UISprite m_windowFrameSprite;
	[SerializeField]
	private UILabel m_TopLabel;
	[SerializeField]
	private UIBaseButton m_closeButton;
	[SerializeField]
	private UIBaseButton m_screenPlane;
	[SerializeField]
	private UIGridPlus m_ItemsGrid;
	[SerializeField]
	private Transform m_CityPlace;
	[SerializeField]
	private GameObject m_CityItemPrefab;
	[SerializeField]
	private UITexturePlus m_PlaceTexture;
	[SerializeField]
	private UIBaseButton m_AcceptButton;

	[SerializeField]
	private UIDraggablePanel m_DraggablePanel;

	[SerializeField]
	private UIPanel m_BottomPanel;

	[SerializeField] private UISharePanel m_SharePanel;

	[SerializeField] private UILabel m_AcceptButtonLabel;

	private ServerPendingRewardReputationLeaderboard m_Reward;

	protected override void OnOpened(object contextObj)
	{
		var contextData = contextObj as ContextData;
		m_Reward = contextData.m_Reward;

		FacebookManager.Instance.PlayerSharingEnabledChangeEvent += OnSharingChange; 

		// Only places 1 to 3 get a texture; other places leave the texture as it is.
		if (m_PlaceTexture != null && m_Reward.Meta.LeaderboardPlace > 0 && m_Reward.Meta.LeaderboardPlace < 4)
		{
			m_PlaceTexture.TextureName = m_Path + m_Reward.Meta.LeaderboardPlace;
		}
		m_TopLabel.text = LocMan.GetStrFormat ("reputation_reward_window_place", new object[]{m_Reward.Meta.LeaderboardPlace.ToString()});
		
		CreateCity (m_Reward.Meta.CityItemId);
		
		m_closeButton.OnButtonClick += OnCloseButtonClicked;
		m_screenPlane.OnButtonClick += OnCloseButtonClicked;
		m_AcceptButton.OnButtonClick += OnAcceptButtonClick;
		
		Tools.DestroyAllChildren (m_ItemsGrid.gameObject);
		// The label is set once now and again on each sharing change through OnSharingChange.
		RefreshAcceptButtonLabel ();
		StartCoroutine (OnOpenedCoroutine (contextData));
	}

	private void OnSharingChange (bool obj)
	{
		RefreshAcceptButtonLabel ();
	}

	private void RefreshAcceptButtonLabel ()
	{
		// The sharing wording appears only when both app and player sharing are on.
		if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled)
		{
			m_AcceptButtonLabel.text = LocMan.GetStr ("reputation_reward_window_button");
		}
		else
		{
			m_AcceptButtonLabel.text = LocMan.GetStr ("get_reward");
		}
	}

	/// <summary>
	/// Runs entirely before its only yield, so the grid is filled within OnOpened. Cells are added
	/// as experience, silver, gold, then items. Items with more than one unit get a counted panel
	/// and single units an image.
	/// </summary>
	private System.Collections.IEnumerator OnOpenedCoroutine(ContextData revardData)
	{

		if (m_Reward.Pay.m_Experience > 0)
		{
			var itemPanel = AddPanelToAwardItemsGrid();
			itemPanel.Init(UIResourceItem.EXPERIENCE, m_Reward.Pay.m_Experience, true);
		}
		if (m_Reward.Pay.m_GameMoney > 0)
		{
			var itemPanel = AddPanelToAwardItemsGrid();
			itemPanel.Init(UIResourceItem.SILVER, m_Reward.Pay.m_GameMoney, true);
		}
		if (m_Reward.Pay.m_RealMoney > 0)
		{
			var itemPanel = AddPanelToAwardItemsGrid();
			itemPanel.Init(UIResourceItem.GOLD, m_Reward.Pay.m_RealMoney, true);
		}
		// A null item list just skips the item cells.
		if (m_Reward.Pay.m_Items != null)
		{
			foreach (var item in m_Reward.Pay.m_Items)
			{
				UIResourceItem itemPanel;
				if (item.m_Amount > 1)
				{
					itemPanel = AddPanelToAwardItemsGrid();
				}
				else
				{
					itemPanel = AddImageToAwardItemsGrid();
				}
				if (itemPanel != null)
				{
					itemPanel.Init(item.m_ItemId, item.m_Amount, true);
				}
			}
		}
		m_ItemsGrid.Reposition();
		yield return new WaitForEndOfFrame();		
	}
	
	private UIResourceItem AddPanelToAwardItemsGrid()
	{
		if (m_ItemsGrid == null)
		{
			return null;
		}
		
		var resourceItemPrefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/ResourceItem") as GameObject;
		if (resourceItemPrefab.GetComponent<UIResourceItem>() == null)
			return null;
		
		var instantiatedResourceItem = Tools.Instantiate(resourceItemPrefab, m_ItemsGrid.gameObject);			
		
		if (m_DraggablePanel != null && instantiatedResourceItem != null)
		{
			var dragPanelComponent = instantiatedResourceItem.GetComponentInChildren<UIDragPanelContents>();
			if (dragPanelComponent != null)
			{
				dragPanelComponent.draggablePanel = m_DraggablePanel;
			}
		}
		return instantiatedResourceItem != null ? instantiatedResourceItem.GetComponent<UIResourceItem>() : null;
	}
	
	private UIResourceItem AddImageToAwardItemsGrid()
	{
		if (m_ItemsGrid == null)
		{
			return null;
		}
		
		var resourceItemPrefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/ResourceItemImage") as GameObject;
		if (resourceItemPrefab.GetComponent<UIResourceItem>() == null)
			return null;
		
		var instantiatedResourceItem = Tools.Instantiate(resourceItemPrefab, m_ItemsGrid.gameObject);			
		
		if (m_DraggablePanel != null && instantiatedResourceItem != null)
		{
			var dragPanelComponent = instantiatedResourceItem.GetComponentInChildren<UIDragPanelContents>();
			if (dragPanelComponent != null)
			{
				dragPanelComponent.draggablePanel = m_DraggablePanel;
			}
		}
		return instantiatedResourceItem != null ? instantiatedResourceItem.GetComponent<UIResourceItem>() : null;
	}
	
	private void OnCloseButtonClicked(UIBaseControl obj)
	{
		// Dismissing still accepts the reward; here Close comes before AcceptReward, the reverse
		// of the accept handler.
		Close();
		AcceptReward ();
	}
	
	private void OnAcceptButtonClick(UIBaseControl obj)
	{
		AcceptReward ();

		// Sharing checks only the player flag, while the label also requires AppSharingEnabled.
		if (FacebookManager.Instance.PlayerSharingEnabled)
		{
			var storyParams = FacebookGraphStoryBuilder.BuildReputationReward (m_Reward.Meta.LeaderboardPlace, m_Reward.Meta.CityItemId);
			FacebookManager.Instance.ShareGraphStory (storyParams);
		}
		Close ();
	}
	
	private void AcceptReward()
	{
		ReputationEventManager.Instance.AcceptPendingReward (m_Reward.Id);
	}
	
	protected override void OnClosed()
	{
		// Runs on every close path, so the fly animations play however the window was dismissed,
		// before the base close and the unsubscribe.
		ShowFlyReward();
		base.OnClosed ();
		FacebookManager.Instance.PlayerSharingEnabledChangeEvent -= OnSharingChange;
	}
	
	private void ShowFlyReward()
	{
		// The accept button position is converted from the window camera into the top layer
		// camera, so the animations start where the button appears.
		Vector3 sourcePosition = Tools.ConvertFromOneCameraToAnother(WindowCamera, GUIManager.Instance.m_TopLayerCamera, m_AcceptButton.transform.position);
		
		if (m_Reward.Pay.m_Experience > 0)
		{
			UiUtility.ShowFlyAnimationForExp(sourcePosition, m_Reward.Pay.m_Experience);
		}
		if (m_Reward.Pay.m_GameMoney > 0)
		{
			UiUtility.ShowFlyAnimationForSilver(sourcePosition, m_Reward.Pay.m_GameMoney);
		}
		if (m_Reward.Pay.m_RealMoney > 0)
		{
			UiUtility.ShowFlyAnimationForGold(sourcePosition, m_Reward.Pay.m_RealMoney);
		}
		if (m_Reward.Pay.m_Items != null)
		{
			ItemManager im = PrefabData<ItemManager>.Instance;
			foreach(var item in m_Reward.Pay.m_Items)
			{
				int id = item.m_ItemId;
				int val = item.m_Amount;
				
				// Crate items flagged with m_ShowCollectWindow get no fly animation. Every other
				// item flies with its amount, including non-crates, where the cast gives null.
				CrateItem crate = im.GetItem(id) as CrateItem;
				bool showCollecting = crate != null && crate.m_ShowCollectWindow;
				
				if (!showCollecting)
				{
					UiUtility.ShowFlyAnimationForItem(sourcePosition, val, id);
				}
			}
		}
	}
	
	private void CreateCity(int CityID)
	{
		Tools.DestroyAllChildren(m_CityPlace);
		// The preview is built fresh under m_CityPlace each time after clearing it, and is centred
		// at local zero.
		PlayerProfileCityInfo info = new PlayerProfileCityInfo(CityID, 0, 0, false);
		GameObject item = GameObject.Instantiate(m_CityItemPrefab) as GameObject;
		item.transform.parent = m_CityPlace;
		item.transform.localPosition = Vector3.zero;
		UIPlayerProfileCityItem ui = item.GetComponent<UIPlayerProfileCityItem>();
		ui.Initialize(info);
		// Both sprites are set to opaque white, so they show without any tint.
		ui.m_BottomSprite.color = new Color(1, 1, 1, 1);
		ui.m_TopSprite.color = new Color(1, 1, 1, 1);
	}
}
