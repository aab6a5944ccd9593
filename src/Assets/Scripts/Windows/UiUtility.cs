using System;
using Drameren;

using UnityEngine;
using Object = UnityEngine.Object;

public static class UiUtility
{
	/// <summary>
	/// Покажет информационное окно с полученным сообщением
	/// </summary>
	/// <param name="messageKey">Ключ для локализации сообщения</param>
	public static void ShowMessageLocalized( string messageKey )
	{
		ShowMessage( LocMan.GetStr( messageKey ) );
	}

	/// <summary>
	/// Покажет информационное окно с полученным сообщением
	/// </summary>
	/// <param name="message">Сообщение для показа</param>
	public static void ShowMessage( string message )
	{
		UIInfoWindow.ContextData contextData = new UIInfoWindow.ContextData();
		contextData.m_Message = message;
		WindowsManager.Instance.OpenWindow( "UIInfoWindow", contextData );
	}
	
	/// <summary>
	/// Покажет сервисное информационное окно с полученным сообщением
	/// </summary>
	/// <param name="messageKey">Ключ для локализации сообщения</param>
	public static void ShowServiceMessageLocalized( string messageKey )
	{
		ShowServiceMessage( LocMan.GetStr( messageKey ) );
	}

	/// <summary>
	/// Покажет сервисное информационное окно с полученным сообщением
	/// </summary>
	/// <param name="message">Сообщение для показа</param>
	public static void ShowServiceMessage( string message )
	{
		// Same context as ShowMessage; only the window name differs.
		UIInfoWindow.ContextData contextData = new UIInfoWindow.ContextData();
		contextData.m_Message = message;
		WindowsManager.Instance.OpenWindow( "UIInfoServiceWindow", contextData );
	}

	/// <summary>
	/// Покажет окно с запрашиваемым городом.
	/// </summary>
	public static void OpenCityScreen( CityLogic city, Action callback )
	{
        // Three cases. If another city is open, the screen switches and MoveToNextScreen receives
        // the callback. If the same city is open, the callback runs at once. If no city screen is
        // open, one is shown from the city's CityMapSprite and the callback runs right after
        // ShowCityScreen returns. Direct calls skip a null callback.
        if ( CityScreenManager.Instance.m_cityScreen != null )
        {
			if ( CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != city.ItemData.m_itemId )
			{
				CityScreenManager.Instance.ReplaceNextCity( city.ItemData.m_itemId );
				CityScreenManager.Instance.m_cityScreen.MoveToNextScreen( callback );
			}
			else if ( callback != null )
			{
				callback();
			}

		}
		else
		{
			var mapCity = city.GetComponent<CityMapSprite>();
			GameManager.Instance.ShowCityScreen( mapCity );
			if ( callback != null )
			{
				callback();
			}
		}
	}
	/// <summary>
	/// Покажет окно с предложением обмена реальных денег на игровые
	/// </summary>
	/// <param name="agreeAction">Действие, выполняемое при согласии</param>
	public static void ShowPurchaseConfirmWindow( Action agreeAction )
	{
		UIActionWindow.ContextData contextData = new UIActionWindow.ContextData();

		contextData.m_WindowTitle = LocMan.GetStr( "purchase_confirm_window_title" );
		contextData.m_Message = LocMan.GetStr( "purchase_confirm_window_message" );
		contextData.m_ButtonTitle = LocMan.GetStr( "yes_label" );
		contextData.m_CancelButtonTitle = LocMan.GetStr("no_label");
		// Only the agree answer has an action here; the cancel button gets none from this method.
		contextData.m_Action = agreeAction;
		WindowsManager.Instance.OpenWindow( "UIPurchaseConfirmWindow", contextData );
	}

	/// <summary>
	/// Покажет окно подтверждения с полученным заголовком и сообщением
	/// </summary>
	/// <param name="caption">Заголовок окна</param>
	/// <param name="message">Сообщение для показа</param>
	/// <param name="callback">Обратный вызов с результатом диалога</param>
	public static void ShowConfirmationWindow(string caption, string message, Action<UIActionWindow.DialogResult> callback)
	{
		var contextData = new UIActionWindow.ContextData();

		contextData.m_WindowTitle = caption;
		contextData.m_Message = message;
		contextData.m_ButtonTitle = LocMan.GetStr("yes_label");
		contextData.m_CancelButtonTitle = LocMan.GetStr("no_label");
		// Unlike the purchase window, the answer comes back through m_DialogCallback as a
		// DialogResult, so the caller sees both yes and no.
		contextData.m_DialogCallback = callback;
		WindowsManager.Instance.OpenWindow("UIConfirmationWindow", contextData);
	}

    /// <summary>
    /// Покажет окно с нативным Android-уведомлением со сказанными кнопками
    /// </summary>
    public static void ShowAndroidNativeAlert(string message, string positive, string negative, string callbackObject,
        string callbackMethod)
    {
        // AndroidJavaClass works only in an Android player; the five strings reach the static Java
        // method showAlert in exactly this order.
        AndroidJavaClass unity = new AndroidJavaClass("com.talritec.drameren.tools.Tools");
        unity.CallStatic("showAlert", new object[] { message, positive, negative, callbackObject, callbackMethod });
    }

	/// <summary>
	/// Покажет окно с запрашиваемым вознаграждением за покупку.
	/// </summary>
	/// <param name="reward">Вознаграждение</param>
	public static void ShowPurchaseSuccessWindow ( Pay reward )
	{
		// An empty reward opens no window.
		if (reward.IsEmpty()) {
			return;
		}

		UIPurchaseCompleteWindowEx.ContextData contextData = new UIPurchaseCompleteWindowEx.ContextData();

		contextData.m_Reward = reward;

		WindowsManager.Instance.OpenWindow(
			"UIPurchaseCompleteWindowEx", contextData, true, true );
	}

	/// <summary>
	/// Покажет окно с информацией по объекту
	/// </summary>
	/// <param name="obj"> Информация о котором требуется отобразить </param>
	public static void ShowObjectInformationWindow(object obj)
	{
		// Checks run in order; the first match opens its window and returns. The generic BaseItem
		// case comes last so the specific cases take priority. A null or unmatched object opens
		// nothing.
		if ( obj == null )
		{
			return;
		}

		// если это транспорт
		if ( obj is TransportEngine ||
		     obj is TransportWagon  ||
		     obj is TransportItem   ||
		     obj is WagonItem )
		{
			UIEngineWindow.ContextData contextData = new UIEngineWindow.ContextData();
			contextData.m_Data = obj;
			WindowsManager.Instance.OpenWindow( "UIEngineWindow", contextData, true, false );
			return;
		}

		// если это администратор
		if ( obj is AdministratorItem )
		{
			AdministratorItem adminItem = obj as AdministratorItem;
			UIInfoWindow.ContextData contextData = new UIInfoWindow.ContextData();
			contextData.m_Message = LocMan.GetStr( adminItem.m_itemDescriptionKey );
			contextData.m_CharacterItemId = adminItem.m_itemId;
			contextData.m_Header = LocMan.GetStr("mine_admin_info_window_caption" );

			WindowsManager.Instance.OpenWindow( "UIInfoMineAdminWindow", contextData );
			return;
		}
		
		// если это ящик
		if ( obj is CrateItem)
		{
			// The crate window receives the object itself as its context, not a ContextData.
			WindowsManager.Instance.OpenWindow(  "UICrateInfoWindow", obj );
			return;
		}

		// если это что то другое
		if ( obj is BaseItem )
		{
			BaseItem item = obj as BaseItem;
			UIInfoWindow.ContextData contextData = new UIInfoWindow.ContextData();

			contextData.m_Message = LocMan.GetStr( item.m_itemDescriptionKey ) ;
			contextData.m_CharacterItemId = item.m_itemId;
			contextData.m_Header = LocMan.GetStr( item.m_itemNameKey );

			WindowsManager.Instance.OpenWindow( "UIInfoInventoryItemWindow", contextData );
			return;
		}

	}

	/// <summary>
	/// Показать анимацию для золота
	/// </summary>
	/// <param name="fromPosition"> Экранная координата отобразить анимацию </param>
	/// <param name="amount"> Количество запасов которых требутеся отобразить </param>
	/// <returns> Анимируемый элемент </returns>
	public static UIFlyItemView ShowFlyAnimationForGold( Vector3 fromPosition, int amount )
	{
		var prefab = GUIManager.Instance;
		// The target is the gold collection point, converted from interface camera to top-layer
		// camera coordinates; the texture id is fixed for each of these helpers.
		Vector3 toPosition = Tools.ConvertFromOneCameraToAnother( prefab.m_InterfaceCamera, prefab.m_TopLayerCamera, prefab.GetDropCollectionPoint( "RealMoney" ).position );
		return ShowFlyAnimation( fromPosition, toPosition, 900003, amount );
	}

	/// <summary>
	/// Показать анимацию для серебра
	/// </summary>
	/// <param name="fromPosition"> Экранная координата отобразить анимацию </param>
	/// <param name="amount"> Количество запасов которых требутеся отобразить </param>
	/// <returns> Анимируемый элемент </returns>
	public static UIFlyItemView ShowFlyAnimationForSilver( Vector3 fromPosition, int amount )
	{
		var prefab = GUIManager.Instance;
		// Same as the gold helper, using the GameMoney collection point.
		Vector3 toPosition = Tools.ConvertFromOneCameraToAnother( prefab.m_InterfaceCamera, prefab.m_TopLayerCamera, prefab.GetDropCollectionPoint( "GameMoney" ).position );
		return ShowFlyAnimation( fromPosition, toPosition, 900004, amount );
	}

	/// <summary>
	/// Показать анимацию для опыта
	/// </summary>
	/// <param name="fromPosition"> Экранная координата отобразить анимацию </param>
	/// <param name="amount"> Количество запасов которых требутеся отобразить </param>
	/// <returns> Анимируемый элемент </returns>
	public static UIFlyItemView ShowFlyAnimationForExp( Vector3 fromPosition, int amount )
	{
		var prefab = GUIManager.Instance;
		Vector3 toPosition = Tools.ConvertFromOneCameraToAnother( prefab.m_InterfaceCamera, prefab.m_TopLayerCamera, prefab.GetDropCollectionPoint( "Experience" ).position );
		return ShowFlyAnimation( fromPosition, toPosition, 900005, amount );
	}

	/// <summary> Показать анимацию для репутации </summary>
	/// <param name="fromPosition"> Экранная координата отобразить анимацию </param>
	/// <param name="amount"> Количество запасов которых требутеся отобразить </param>
	/// <returns> Анимируемый элемент </returns>
	public static UIFlyItemView ShowFlyAnimationForReputation( Vector3 fromPosition, int amount )
	{
		var prefab = GUIManager.Instance;
		Vector3 toPosition = Tools.ConvertFromOneCameraToAnother( prefab.m_InterfaceCamera, prefab.m_TopLayerCamera, prefab.GetDropCollectionPoint( "Reputation" ).position );
		return ShowFlyAnimation( fromPosition, toPosition, 900014, amount );
	}

	/// <summary>
	/// Показать анимацию для предметов
	/// </summary>
	/// <param name="fromPosition"> Экранная координата отобразить анимацию </param>
	/// <param name="amount"> Количество запасов которых требутеся отобразить </param>
	/// <returns> Анимируемый элемент </returns>
	public static UIFlyItemView ShowFlyAnimationForItem( Vector3 fromPosition, int amount, int itemId )
	{
		var prefab = GUIManager.Instance;
		BaseItem item = ItemManager.Instance.GetItem( itemId );
		// The collection point is chosen from the item itself, and the item id doubles as the
		// texture id.
		Vector3 toPosition = Tools.ConvertFromOneCameraToAnother( prefab.m_InterfaceCamera, prefab.m_TopLayerCamera, prefab.GetDropCollectionPoint( item ).position );
		return ShowFlyAnimation( fromPosition, toPosition, itemId, amount );
	}

	/// <summary>
	/// Покажит аниммацию для записи о дропе.
	/// </summary>
	/// <param name="fromPosition"> Экранная координата отобразить анимацию </param>
	/// <param name="drop"> Запись о дропе </param>
	/// <returns> Анимируемый элемент </returns>
	public static UIFlyItemView ShowFlyAnimationForDrop( Vector3 fromPosition, Drop drop )
	{
		var prefab = GUIManager.Instance;
		// Destination, texture and amount all come from the drop.
		Vector3 toPosition = Tools.ConvertFromOneCameraToAnother( prefab.m_InterfaceCamera,
			prefab.m_TopLayerCamera, prefab.GetDropCollectionPoint( drop.GetCollectionPointId() ).position );
		return ShowFlyAnimation( fromPosition, toPosition, drop.GetTextureId(), drop.Amount );
	}

	/// <summary>
	/// Показать анимацию
	/// </summary>
	/// <param name="fromScreenPosition">Начальная экранная координата</param>
	/// <param name="toScreenPosition">Конечная экранная координата</param>
	/// <param name="textureId">Образец для текстуры</param>
	/// <param name="amount">Количество</param>
	/// <returns>Анимируемый элемент</returns>
	public static UIFlyItemView ShowFlyAnimation ( Vector3 fromScreenPosition, Vector3 toScreenPosition, int textureId, int amount )
	{
		var gui = GUIManager.Instance;
		// Each call creates a new fly item and returns it after Init.
		var flyItemShield = gui.CreateFlyItemShield();
		flyItemShield.Init ( fromScreenPosition, toScreenPosition, textureId, amount );
		return flyItemShield;
	}
}
