/*
 * Provides train transport slots: the profile's slot amount while the quarter works or upgrades
 * and its city is available, otherwise none. ProvidedSlotsCountChange fires when the city becomes
 * available and after each finished build or upgrade, so listeners can query the count again.
 * Finishing also queues the new slot window for trains.
 */
using Drameren;
using System;

public class TrainQuarterLogic : BaseQuarterLogic, ITransportSlotProvider
{
    #region ITransportSlotProvider Implementation
    public event Action ProvidedSlotsCountChange;
	#endregion

    public TrainQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile)
        : base(cityScreenLogic, profile)
    {
        // The city becoming available changes the slot count without any change in the quarter's
        // own state, so it also raises the event.
        cityScreenLogic.OnBecomeAvailable += OnCityBecomeAvailable;
    }

    private void OnCityBecomeAvailable()
    {
        if(ProvidedSlotsCountChange != null)
        {
            ProvidedSlotsCountChange();
        }
    }

    public override void FinishBuilding(bool rapid)
    {
        base.FinishBuilding(rapid);

        // Close all current windows
        if(rapid)
        {
            // A rapid finish first closes the open windows, and then the new slot window is
            // queued.
            WindowsManager.Instance.CloseAllWindows();
        }

        WindowsManager.Instance.EnqueueWindow("UINewSlotWindow", new UINewSlotWindow.Context { m_TransportType = TransportType.Train } );

        if(ProvidedSlotsCountChange != null)
        {
            ProvidedSlotsCountChange();
        }
    }
    
    public override void FinishUpgrading(bool rapid)
    {
        base.FinishUpgrading(rapid);
        
        // Close all current windows
        if(rapid)
        {
            WindowsManager.Instance.CloseAllWindows();
        }
        
        WindowsManager.Instance.EnqueueWindow("UINewSlotWindow", new UINewSlotWindow.Context { m_TransportType = TransportType.Train } );

        if(ProvidedSlotsCountChange != null)
        {
            ProvidedSlotsCountChange();
        }
    }

    #region ITransportSlotProvider Implementation
    public int GetProvidedSlotsCount(TransportType transportType)
    {
        if(transportType == TransportType.Train)
        {
    	    // An upgrading quarter still provides its slots. For example, an upgrading quarter in
    	    // an available city returns m_TransportSlotAmount, while a Water query always returns
    	    // 0.
    	    if(State == QuarterState.Working || State == QuarterState.Upgrading)
    	    {
    	        if(CityScreenLogic.CityLogic != null && CityScreenLogic.CityLogic.IsAvailable)
                {
                    return m_item.m_TransportSlotAmount;
                }
    	    }
        }
        return 0;
    }
	#endregion

    public override string CannotLinkRouteMessage
    {
        get { return LocMan.GetStr("train_quarter_not_builded"); }
    }

    public override string BuildQuarterLabel
    {
        get { return LocMan.GetStr("train_build_quarter"); }
    }
    
    public override string RapidBuildQuarterLabel
    {
        get { return LocMan.GetStr("train_rapid_build_quarter"); }
    }
}
