/*
 * Provides water transport slots: the profile's slot amount while the quarter works or upgrades
 * and its city is available, otherwise none. ProvidedSlotsCountChange fires when the city becomes
 * available and after each finished build or upgrade, so listeners can query the count again.
 * Finishing also queues the new slot window for water transport.
 */
using Drameren;
using System;

public class WaterQuarterLogic : BaseQuarterLogic, ITransportSlotProvider
{
	public WaterQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile)
		: base(cityScreenLogic, profile)
	{
        // The city becoming available changes the slot count without any change in the quarter's
        // state, so it raises the event too.
        cityScreenLogic.OnBecomeAvailable += OnCityBecomeAvailable;
    }

    #region ITransportSlotProvider Implementation
    public event Action ProvidedSlotsCountChange;
	#endregion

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

        // Close all current windows if needed
        if(rapid)
        {
            WindowsManager.Instance.CloseAllWindows();
        }
                
        // The window is queued after the optional close, so a rapid finish still shows it.
        WindowsManager.Instance.EnqueueWindow("UINewSlotWindow", new UINewSlotWindow.Context { m_TransportType = TransportType.Water } );

        if(ProvidedSlotsCountChange != null)
        {
	        ProvidedSlotsCountChange();
        }
    }
    
    public override void FinishUpgrading(bool rapid)
    {
        base.FinishUpgrading(rapid);
        
        // Close all current windows if needed
        if(rapid)
        {
            WindowsManager.Instance.CloseAllWindows();
        }

        WindowsManager.Instance.EnqueueWindow("UINewSlotWindow", new UINewSlotWindow.Context { m_TransportType = TransportType.Water } );

        if(ProvidedSlotsCountChange != null)
        {
	        ProvidedSlotsCountChange();
        }
    }

    #region ITransportSlotProvider Implementation
    public int GetProvidedSlotsCount(TransportType transportType)
    {
        if(transportType == TransportType.Water)
        {
    	    // An upgrading quarter keeps providing slots, and any transport type other than Water
    	    // gets 0.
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
        get { return LocMan.GetStr("water_quarter_not_builded"); }
    }

    public override string BuildQuarterLabel
    {
        get { return LocMan.GetStr("water_build_quarter"); }
    }
    
    public override string RapidBuildQuarterLabel
    {
        get { return LocMan.GetStr("water_rapid_build_quarter"); }
    }
}
