/*
 * Shows a city's reputation progress and the ways to raise it: buying reputation, exchanging
 * resources, or being guided to a source of the city's bonus resource. OnOpened takes the
 * CityLogic context, builds everything in Refresh, and subscribes to button clicks, city
 * reputation changes and reputation manager updates; OnClosed removes each of those subscriptions.
 * Refresh reruns on either update event and rebuilds the exchange list each time, while Update
 * redraws the remaining-time label every frame. CallEvent lets test scripts press the buy or close
 * button by component id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

public class UICityReputationWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton        m_BackButton;

    [SerializeField]
    private UIBaseButton        m_CloseButton;
    
	[SerializeField]
	private UIBaseButton		m_RapidButton;
		
	[SerializeField]
	private UIBaseButton		m_ExtractButton;
	
	[SerializeField]
	private UIUpgradePanelBigResourceItem m_ResourceView;
	
	[SerializeField]
	private UIUpgradePanelBigResourceItem m_ReputationView;
	
	[SerializeField]
	private UILabel				m_CityNameLabel;

	[SerializeField]
	private UILabel				m_RemainTimeLabel;
	
	[SerializeField]
	private UILabel				m_PurposeLabel;
	
	[SerializeField]
	private UILabel				m_RapidButtonLabel;
	
	[SerializeField]
	private UISprite            m_RapidButtonCostSprite;
	
	[SerializeField]
	private UISprite			m_RapidButtonSprite;
	
	[SerializeField]
	private UILabel				m_ReputationLabel;
	
	[SerializeField]
    private UISlider 			m_ReputationSlider;
	
	public UISlider ReputationSlider { get { return m_ReputationSlider; } }
	
	[SerializeField]
    private UIBaseButton 		m_ScrollUpButton;
	
	[SerializeField]
    private UIBaseButton 		m_ScrollDownButton;
	
	[SerializeField]
	private UIGridPlus 			m_ScrollGrid;
	
	[SerializeField]
	private UIDraggablePanel 	m_DraggablePanel;

	[SerializeField]
	private GameObject ExchangeItemPrefab;
	
	[SerializeField]
	private UILabel				m_CityExchangeMod;

	[SerializeField]
    private UILabel 			m_CityReputationLevel;
	
	[SerializeField]
	private GameObject 			m_RapidButtonGameObject;
    private CityLogic 			m_CityLogic;
	
    protected override void OnOpened(object context)
    {
        base.OnOpened(context);
        
        // The context must be a CityLogic; Refresh and the reputation subscription dereference it
        // right away.
        m_CityLogic = context as CityLogic;
		
    	Refresh();
    	
        m_ScrollUpButton.OnButtonClick      += OnScrollUpButtonClick;
        m_ScrollDownButton.OnButtonClick    += OnScrollDownButtonClick;
		
        m_CityLogic.CityScreenLogic.OnUpdateCityReputation += OnCityReputationChanged;
        
        m_BackButton.OnButtonClick += OnCloseButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        
		m_RapidButton.OnButtonClick += OnRapidButtonClicked;
        m_ExtractButton.OnButtonClick += OnExtractButtonClicked;
        
        CityReputationManager.Instance.UpdateCompleted +=  ReputationManagerUpdateCompleted;
    }

    void OnScrollDownButtonClick(UIBaseControl obj)
    {
        // Scrolls by a fixed step of 1.5; down uses the negative value.
        m_DraggablePanel.Scroll(-1.5f);
    }

    void OnScrollUpButtonClick(UIBaseControl obj)
    {
        m_DraggablePanel.Scroll(1.5f);
    }

    protected override void OnClosed()
    {
        m_ScrollUpButton.OnButtonClick      -= OnScrollUpButtonClick;
        m_ScrollDownButton.OnButtonClick    -= OnScrollDownButtonClick;
		
        m_CityLogic.CityScreenLogic.OnUpdateCityReputation -= OnCityReputationChanged;
        
        m_BackButton.OnButtonClick -= OnCloseButtonClicked;
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
        
        m_RapidButton.OnButtonClick -= OnRapidButtonClicked;
        m_ExtractButton.OnButtonClick -= OnExtractButtonClicked;
        

        CityReputationManager.Instance.UpdateCompleted -=  ReputationManagerUpdateCompleted;
        
        base.OnClosed();
    }
    
    void Update()
    {
		// Negative remaining time is clamped to zero, so the label never shows a negative
		// duration.
		m_RemainTimeLabel.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(Mathf.Max(CityReputationManager.Instance.RemainTime, 0f)));
    }
	
	private void Refresh()
    {
		CityReputation cityRep = CityReputationManager.Instance.GetCityReputation(m_CityLogic.ItemData.m_itemId);

		ResourceItem resource = PrefabData<ItemManager>.Instance.GetItem(cityRep.ResourceId) as ResourceItem;
		
		// If the city's resource id does not resolve to a ResourceItem, the whole refresh is
		// skipped and the window keeps its previous values.
		if (resource == null) {
			return;
		}
		
		m_ResourceView.ResourceIcon.TextureId = cityRep.ResourceId;
		
		m_ResourceView.ResourceNameLabel.text = LocMan.GetStr(resource.m_itemNameKey);
		m_ResourceView.ResourceLabel.text = "1"; 
		
		m_ReputationView.ResourceIcon.TextureId = 900014;
		
		m_ReputationView.ResourceNameLabel.text = LocMan.GetStr("city_reputation");
		// Reputation gained per bonus resource is the global coefficient times the resource's own;
		// e.g. 2 × 5 shows "10".
		m_ReputationView.ResourceLabel.text = (GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ReputationCoeff) * resource.m_ReputationCoeff).ToString();
		
		m_CityNameLabel.text = LocMan.GetStr(m_CityLogic.ItemData.m_itemNameKey);
		m_PurposeLabel.text	= LocMan.GetStr("city_reputation_window_caption_new");
		
		
		
		m_ReputationLabel.text = String.Format("{0}/{1}", m_CityLogic.CityScreenLogic.m_reputation, m_CityLogic.CityScreenLogic.m_maxReputationForCurrentLevel);
		// Example: reputation 30 of 120 fills the slider to 0.25.
		m_ReputationSlider.sliderValue = (float)m_CityLogic.CityScreenLogic.m_reputation / (float)m_CityLogic.CityScreenLogic.m_maxReputationForCurrentLevel; 
		
		// Buying is locked once reputation reaches or exceeds the cap for the current level.
		bool enableExtractButton = m_CityLogic.CityScreenLogic.m_reputation < m_CityLogic.CityScreenLogic.m_maxReputationForCurrentLevel;
		
        m_RapidButton.Locked = !enableExtractButton;
		m_RapidButtonSprite.spriteName = enableExtractButton? "gold_button" : "grey_button";
		
		// A positive real price selects the real-currency cost; otherwise the game price and its
		// sprite are shown.
		m_RapidButtonCostSprite.spriteName = m_CityLogic.CityScreenLogic.m_priceRealReputationIncrease > 0 ? "900003_64" : "900004_64";
		
		m_RapidButtonLabel.text = LocMan.GetStrFormat("rep_add_button", (m_CityLogic.CityScreenLogic.m_priceRealReputationIncrease > 0 ? m_CityLogic.CityScreenLogic.m_priceRealReputationIncrease : m_CityLogic.CityScreenLogic.m_priceGameReputationIncrease).ToString());
		
		CreateResourceDragList();
		m_CityReputationLevel.text = m_CityLogic.CityScreenLogic.m_reputationLevel.m_level.ToString();
		
		m_CityExchangeMod.text = "x" + GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ReputationCoeff).ToString();
		
		// At the max reputation level the rapid button object is deactivated; this method has no
		// branch that activates it again.
		if (m_RapidButtonGameObject != null
		    && m_CityLogic.CityScreenLogic.IsMaxReputationLevel)
			m_RapidButtonGameObject.SetActive(false);
    }
	
    /// <summary>
    /// Old rows are destroyed before one row is created per offered resource, so each refresh
    /// rebuilds the exchange list from scratch.
    /// </summary>
    private void CreateResourceDragList()
    {
		Tools.DestroyAllChildren(m_ScrollGrid.gameObject);
		long bonus_resource_id = CityReputationManager.Instance.GetCityReputation(m_CityLogic.ItemData.m_itemId).ResourceId;
		
		// Excludes glory, money and unknown types, unavailable resources, the city's own bonus
		// resource, and resources failing the unlock-location check.
		IEnumerable<ResourceItem> resources = PrefabData<ItemManager>.Instance.GetItems<ResourceItem>(true).Where(x => x.m_ResourceType != ResourceType.Glory &&
			                                                            x.m_ResourceType != ResourceType.Money &&
				x.m_ResourceType != ResourceType.Unknown &&
			                                                            x.IsAvailable() &&
			                                                            x.m_itemId != bonus_resource_id &&
			                                                            x.CheckUnlockLocation(null));		
		
		foreach (ResourceItem r in resources)
        {
			GameObject go = UnityEngine.Object.Instantiate (ExchangeItemPrefab) as GameObject;
			if (go!=null)
			{
				go.transform.parent = m_ScrollGrid.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				UIResourceExchangeItem item = go.GetComponent<UIResourceExchangeItem>();
				
				// Each row offers one unit of the resource for its reputation coefficient in
				// reputation.
				item.m_FirstResource.Init(r.m_itemId, 1, true);
				item.m_SecondResource.Init(LocMan.GetStr("city_reputation"), 900014, r.m_ReputationCoeff.ToString());
				
				// Binding the drag contents to the panel lets drags that start on a row scroll the
				// list.
				go.GetComponent<UIDragPanelContents>().draggablePanel = m_DraggablePanel;
			}
        }
		
		// Reposition runs once after all rows are added, so the grid lays them out in a single
		// pass.
		m_ScrollGrid.Reposition();
		
    }
	
	/// <summary>
	/// Guides the player toward the city's bonus resource, trying each fallback in the numbered
	/// order below. Every branch closes all windows first, so the guide or camera focus is not
	/// hidden behind them.
	/// </summary>
	private void OnExtractButtonClicked(UIBaseControl sender)
	{
		CityReputation cityRep = CityReputationManager.Instance.GetCityReputation(m_CityLogic.ItemData.m_itemId);
		
		BaseItem resoutceItem = PrefabData<ItemManager>.Instance.GetItem(cityRep.ResourceId);
		
		//1. Get connected by Links to current city mines, producing needed resource and available
		MineLogic resourceMine = m_CityLogic.GetConnectedMines().FirstOrDefault(x => x.ItemData.m_resourceItemId == resoutceItem.m_itemId && x.IsAvailable && x.State != MineState.Locked );
		
		//2. Get connected by Links to current city mines, producing needed resource
		if(resourceMine == null)
		{
			resourceMine = m_CityLogic.GetConnectedMines().FirstOrDefault(x => x.ItemData.m_resourceItemId == resoutceItem.m_itemId && x.State != MineState.Locked );
			
			//3. Offer Player to use or build an industrial quarter
			if(resourceMine == null)
			{
				WindowsManager.Instance.CloseAllWindows();
				
				// A quarter whose state is not WaitForBuilding is highlighted first; otherwise the
				// first industrial quarter is offered for building, and with none nothing is
				// queued.
				BaseQuarterLogic quarter = m_CityLogic.CityScreenLogic.GetQuarters(QuarterItem.QuarterType.Industrial, QuarterItem.QuarterType.Industrial2).FirstOrDefault(x => x.State != QuarterState.WaitForBuilding);

				if (quarter != null)
				{
					// Guide actions are queued through DelayedActionController instead of being
					// called directly after the windows close.
					DelayedActionController.Instance.SetDelayedAction(() => Guide.HighlightQuarter(quarter));
				}
				else
				{
					quarter = m_CityLogic.CityScreenLogic.GetQuarters(QuarterItem.QuarterType.Industrial, QuarterItem.QuarterType.Industrial2).FirstOrDefault();
					
					if (quarter != null)
					{
						DelayedActionController.Instance.SetDelayedAction(() => Guide.BuildQuarter(quarter));
					}
				}
				
				return;
			}
			
			//4. toggle on Map Mine, start focusing on map mine
			else
			{
				var mineZone = resourceMine.MapZone;
				WindowsManager.Instance.CloseAllWindows();
                GameManager.Instance.HideCityScreen();
                if (mineZone != null)
				{
					// The guide on the mine zone is hidden and then shown again, and the map
					// camera focuses on the zone's local position; a mine without a zone gets
					// neither.
					mineZone.HideGuide();
					mineZone.ShowGuide();
					GameManager.Instance.m_MapCamera.StartFocusing(mineZone.transform.localPosition);
				}
				
			}
		}
		//Highlight the available mine
		else
		{
			WindowsManager.Instance.CloseAllWindows();
            GameManager.Instance.HideCityScreen();
            
			DelayedActionController.Instance.SetDelayedAction(() => Guide.HiglightMines(new List<MineLogic>{resourceMine}));
		}
	}
	
	private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }
    
	private void OnRapidButtonClicked(UIBaseControl sender)
	{
		m_CityLogic.CityScreenLogic.BuyReputation();
	}
	
	
	private void OnCityReputationChanged(CityScreenLogic sender)
	{
		Refresh();
	}
	
	void ReputationManagerUpdateCompleted()
	{
		Refresh();
	}
	
	/// <summary>
	/// Maps a test component id to a message sent to the matching button; returns false for any
	/// component this window does not handle.
	/// </summary>
	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {       
        switch (componentIdentifier)
        {
            case ComponentId.ButtonBuyReputation:
            {
                m_RapidButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            }
                
            case ComponentId.ButtonClose:
            {
                m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            }
                
			default:
            {
                return false;
            }
        }
    }
}
