/*
 * Turns a GameError into UI. Handle picks a handler by the error's runtime type, checking the
 * subclasses in a fixed order and falling back to a plain message. Most handlers open an info
 * window whose buttons queue a Guide action through DelayedActionController, and they report
 * NotRecovered at once, before the player clicks. Only the insufficient-funds path can report
 * Recovered, and only later, from the tiny shop window's continue action. The callback is
 * optional.
 */
using Constructor.GameStruct.City.Research;
using Constructor.GameStruct.City.Inner;

public class GameErrorHandler
{
	public static void Handle(GameError error, System.Action<GameErrorHandleResult> callback = null)
	{
				// An error matching none of these types goes to HandleCommonError, including null,
				// since "is" is false for null. GameFeatureLockedError also lands there and shows
				// its own custom message.
				if (error is InsufficientFundsError) 
		{
			HandleInsufficientFundsError(error as InsufficientFundsError, callback);
		} 
		else if (error is RequireCityLevelError) 
		{
			HandleRequireCityLevelError(error as RequireCityLevelError, callback);
		} 
		else if (error is RequireResearchError) 
		{
			HandleRequireResearchError(error as RequireResearchError, callback);
		} 
		else if (error is RequireItemsError) 
		{
			HandleRequireItemsError(error as RequireItemsError, callback);
		} 
		else if (error is RequireEnginesError) 
		{
			HandleRequireEnginesError(error as RequireEnginesError, callback);
		} 
		else if (error is RequireBuidQuarterInCityError) 
		{
			HandleRequireBuidQuarterInCityError(error as RequireBuidQuarterInCityError, callback);
		} 
		else
		{
			HandleCommonError(error, callback);
		}
	}
	
	private static void HandleRequireBuidQuarterInCityError(RequireBuidQuarterInCityError error, System.Action<GameErrorHandleResult> callback)
	{
		var button = new UIInfoWindowExButton.ButtonData();
		button.m_ButtonText = LocMan.GetStr("show_btn");
		button.m_ButtonType = UIInfoWindowExButton.ButtonData.ButtonType.green;
		button.m_ButtonAction = () =>
		{
			WindowsManager.Instance.CloseAllWindows();

			// The constructor picked this code only when the lock's city id was positive. So here
			// the guide is limited to that single city; otherwise null is passed instead of a city
			// list.
			if(error.Code == GameErrorCode.RequireBuidQuarterInCity)
			{
				DelayedActionController.Instance.SetDelayedAction(()=>Guide.BuildQuarter(error.m_QuarterId, new System.Collections.Generic.List<int>(){error.m_CityId}));
			}
			else
			{
				DelayedActionController.Instance.SetDelayedAction(()=>Guide.BuildQuarter(error.m_QuarterId, null));
			}
		};
		
		var errorContext = new UIInfoWindowEx.ContextData();
		errorContext.m_Message = error.GetMessage();
		errorContext.m_Buttons.Add(button);
		WindowsManager.Instance.OpenWindow("UIInfoWindowEx", errorContext, false, false);
		// Reported immediately, while the window is still open; clicking the button later doesn't
		// change the result.
		if (callback != null)
		{
			callback(GameErrorHandleResult.NotRecovered);
		}
	}

	private static void HandleInsufficientFundsError(InsufficientFundsError error, System.Action<GameErrorHandleResult> callback)
	{
		// A currency shortfall wins over an item shortfall. If any game or real money is lacking,
		// only the bank opens, even when items are missing too.
		if (error.LackPay.m_GameMoney > 0 || error.LackPay.m_RealMoney > 0)
		{
			// открываем кошелек в случае отсутствия денег
			var bankOpenContext = error.LackPay.m_GameMoney > 0;
            // The bank gets true when game money is short and false when only real money is short;
            // for example, a game-money shortfall of 0 with real money 5 passes false.
            WindowsManager.Instance.OpenWindow("UIBankWindow", bankOpenContext, false, false); // open bank wallet
			if (callback != null)
			{
				callback(GameErrorHandleResult.NotRecovered);
			}
		}
		else if (error.LackPay.m_Items != null)
		{
			// открываем миникарту в случае недостающих предметов
			var itemManager = PrefabData<ItemManager>.Instance;
			MinishopItem minishopItem = null;
			// Takes the first lacking item whose base item links to a minishop item, and stops
			// looking once one is found. Unknown item ids and items without such a link are
			// skipped.
			foreach (var itemPrice in error.LackPay.m_Items)
			{
				var baseItem = itemManager.GetItem(itemPrice.m_ItemId);
				if (baseItem != null)
				{
					minishopItem = itemManager.GetItem(baseItem.m_MinishopItemId) as MinishopItem;
					if (minishopItem != null)
					{
						break;
					}
				}
			}

			if (minishopItem != null)
			{
				// открываем миникарту
				var context = new UITinyShopWindow.Context();
				context.m_CharacterItemId = minishopItem.GetCharacterItemId();
				// The shop receives the full required payment, not just the shortfall.
				context.m_RequiredPay = error.RequiredPay;
				// The callback is deferred: Recovered on continue, NotRecovered on fail, and
				// nothing is reported before the shop window acts.
				context.m_ContinueAction = () =>
					{
						if (callback != null)
						{
							callback(GameErrorHandleResult.Recovered);
						}
					};
                context.m_FailAction = () =>
                {
                    if (callback != null)
                    {
                        callback(GameErrorHandleResult.NotRecovered);
                    }
                };

                WindowsManager.Instance.OpenWindow("UITinyShopWindow", context, false, false);
			}
			else
			{
				// ничего не нашли, напишем сообщение
				var errorContext = new UIInfoWindowEx.ContextData();
				// The message is the caption followed by one line per known lacking item, showing
				// its name and amount. Unknown ids are skipped, so the text can be the caption
				// alone.
				var itemsNames = " ";
				foreach (var pay in error.LackPay.m_Items)
				{
					var lackItem = itemManager.GetItem(pay.m_ItemId);
					if (lackItem != null)
					{
						itemsNames += "\n" + LocMan.GetStr(lackItem.m_itemNameKey) + " " + pay.m_Amount.ToString() + " ";
					}
				}
				errorContext.m_Message = LocMan.GetStr("tinyshop_window_caption") + itemsNames;
				
				WindowsManager.Instance.OpenWindow("UIInfoWindowEx", errorContext, false, false);
				if (callback != null)
				{
					callback(GameErrorHandleResult.NotRecovered);
				}
			}
		}
		else if (callback != null)
		{
			callback(GameErrorHandleResult.NotRecovered);
		}
	}
	
	private static void HandleRequireItemsError(RequireItemsError error, System.Action<GameErrorHandleResult> callback)
	{
		var findResourceButton = new UIInfoWindowExButton.ButtonData();
		findResourceButton.m_ButtonText = LocMan.GetStr("find_reputation");
		findResourceButton.m_ButtonType = UIInfoWindowExButton.ButtonData.ButtonType.green;
		// Closes all windows before queuing the search guide. The buy button below leaves windows
		// open and just queues the shop.
		findResourceButton.m_ButtonAction = () =>
		{
			WindowsManager.Instance.CloseAllWindows();
			DelayedActionController.Instance.SetDelayedAction(()=>Guide.FindResource(error.ResourceItemId, false));
		};
		
		var buyResourceButton = new UIInfoWindowExButton.ButtonData();
		buyResourceButton.m_ButtonText = LocMan.GetStr("buy_button");
		buyResourceButton.m_ButtonType = UIInfoWindowExButton.ButtonData.ButtonType.green;
		buyResourceButton.m_ButtonAction = ()=>
		{
			DelayedActionController.Instance.SetDelayedAction(()=>Guide.OpenShop(ShopSection.Resources));
		};
		
		var errorContext = new UIInfoWindowEx.ContextData();
		errorContext.m_Message = error.GetMessage();
		errorContext.m_Buttons.Add(findResourceButton);
		errorContext.m_Buttons.Add(buyResourceButton);
		WindowsManager.Instance.OpenWindow("UIInfoWindowEx", errorContext, false, false);
		if (callback != null)
		{
			callback(GameErrorHandleResult.NotRecovered);
		}
	}
	
	private static void HandleRequireEnginesError(RequireEnginesError error, System.Action<GameErrorHandleResult> callback)
	{
		UICraftWindow.WindowSection craftWindowSection;
		// EngineType is cast to TransportType. Air and Water get their own craft sections, and any
		// other value, including unknown ones, opens the Train section.
		switch ((TransportType)error.EngineType)
		{
		case TransportType.Air:
			craftWindowSection = UICraftWindow.WindowSection.Air;
			break;
		case TransportType.Water:
			craftWindowSection = UICraftWindow.WindowSection.Water;
			break;
		default:
			craftWindowSection = UICraftWindow.WindowSection.Train;
			break;
		}
		
		var findEngineButton = new UIInfoWindowExButton.ButtonData();
		findEngineButton.m_ButtonText = LocMan.GetStr("show_btn");
		findEngineButton.m_ButtonType = UIInfoWindowExButton.ButtonData.ButtonType.green;
		findEngineButton.m_ButtonAction = () => 
		{
			DelayedActionController.Instance.SetDelayedAction(()=>Guide.OpenCraft(craftWindowSection));
		};
		
		var errorContext = new UIInfoWindowEx.ContextData();
		errorContext.m_Message = error.GetMessage();
		errorContext.m_Buttons.Add(findEngineButton);
		WindowsManager.Instance.OpenWindow("UIInfoWindowEx", errorContext, false, false);
		if (callback != null)
		{
			callback(GameErrorHandleResult.NotRecovered);
		}
	}
	
	private static void HandleRequireCityLevelError(RequireCityLevelError error, System.Action<GameErrorHandleResult> callback)
	{
		var city = CityScreenManager.Instance.GetCity(error.CityItemId);
		// The quarter is looked up once, when the window opens, and captured by the button. If the
		// city isn't found, Guide.UpgradeQuarter receives null.
		var quarter = city != null ? city.AdministartionQuarter : null;
		
		var upgradeCityButton = new UIInfoWindowExButton.ButtonData();
		upgradeCityButton.m_ButtonText = LocMan.GetStr("find_reputation");
		upgradeCityButton.m_ButtonType = UIInfoWindowExButton.ButtonData.ButtonType.green;
		upgradeCityButton.m_ButtonAction = () =>
		{
			DelayedActionController.Instance.SetDelayedAction(()=>Guide.UpgradeQuarter(quarter));
		};
		
		var errorContext = new UIInfoWindowEx.ContextData();
		errorContext.m_Message = error.GetMessage();
		errorContext.m_Buttons.Add(upgradeCityButton);
		WindowsManager.Instance.OpenWindow("UIInfoWindowEx", errorContext, false, false);
		if (callback != null)
		{
			callback(GameErrorHandleResult.NotRecovered);
		}
	}
	
	private static void HandleRequireResearchError(RequireResearchError error, System.Action<GameErrorHandleResult> callback)
	{
		OptionalOut<GameError> lockReason = new OptionalOut<GameError>();
		// Checks whether the research feature itself is unlocked. If it isn't, CheckRequirements
		// may put the blocking error into lockReason, and that error's message is shown instead of
		// the research prompt.
		bool researchIsAvailable = GameFeatureUtility.CheckRequirements(GameFeature.Research, lockReason);
		
		if (researchIsAvailable)
		{
			var context = new UIInfoWindow.ContextData();
			context.m_Message = LocMan.GetStr("craft_error_research_not_opened_text");
			context.m_Header = LocMan.GetStr("craft_error_research_not_opened_header");
			context.m_ButtonText = LocMan.GetStr("craft_error_research_not_opened_btn");
			context.m_ButtonAction = () => 
                {
                    WindowsManager.Instance.CloseAllWindows();
                    // Closes every window and reopens the research window focused on the missing
                    // research item.
                    WindowsManager.Instance.OpenWindow("UIResearchWindow", new UIResearchWindow.ContextData() { m_FocusResearchItemId = error.ResearchItemId }, true, false);
				};
			
            WindowsManager.Instance.OpenWindow("UIInfoWindow", context, false, false);
		}
		else if (lockReason.Value != null)
		{
			UiUtility.ShowMessage(lockReason.Value.GetMessage());
		}
		else
		{
			// Used when research is locked but no reason was supplied.
			UiUtility.ShowMessage(LocMan.GetStr("default_error"));
		}
		
		if (callback != null)
		{
			callback(GameErrorHandleResult.NotRecovered);
		}
	}
	
	private static void HandleCommonError(GameError error, System.Action<GameErrorHandleResult> callback)
	{
		// A null error still gets a message, from the default_error_message key.
		var message = error != null ? error.GetMessage() : LocMan.GetStr("default_error_message");
		UiUtility.ShowMessage(message);
		if (callback != null)
		{
			callback(GameErrorHandleResult.NotRecovered);
		}
	}
}
