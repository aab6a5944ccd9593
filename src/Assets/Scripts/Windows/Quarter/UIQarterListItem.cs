/*
 * Fills one row of a quarter list from a BaseQuarterLogic: its name, images, build cost, delivery
 * time and whether building can start now. Init stores the quarter, fills the display through
 * three helpers and hooks up the buttons. When Init gets null, nothing is displayed and no button
 * is hooked up. The build button and the quarter image both raise BuildRequestEvent with this row
 * and leave the build itself to the subscriber. The info button opens a lab window or a text
 * message.
 */
using Drameren;
using System;
using UnityEngine;

public class UIQarterListItem : MonoBehaviour {
    [SerializeField] public UILabel m_quarterNameLabel = null;
    [SerializeField] private UIBaseImage m_quarterImageTexture = null;

    [SerializeField] private GameObject m_unavailableGroup = null;
    [SerializeField] private UILabel m_unavailableLevel = null;

    [SerializeField] private UIBaseButton m_buildButton = null;
    [SerializeField] private UISprite m_buildButtonBackground = null;

    [SerializeField] private UIBaseButton m_quarterImageButton = null;

    [SerializeField] private UIBaseButton m_infoButton = null;

    [SerializeField] private UIGridPlus m_resourceGrid = null;
    [SerializeField] private UIResourceItem m_ClockItem = null;
    [SerializeField] private UIResourceItem m_resourcePrefab = null;
    [SerializeField] private UIBaseImage m_QuarterTypeImage = null;

    /// <summary>
    /// Sprite names for the build button background: gold when the quarter costs real money, blue
    /// otherwise.
    /// </summary>
    private static string BUILD_BUTTON_BACKGROUND_BLUE = "blue_button";
    private static string BUILD_BUTTON_BACKGROUND_GOLD = "gold_button";

    /// <summary>
    /// Raised with this row by both the build button and the quarter image; nothing happens when
    /// there is no subscriber.
    /// </summary>
    public event Action<UIQarterListItem> BuildRequestEvent;

    public UIBaseButton BuildButton { get { return m_buildButton; } }
    public UIBaseButton InfoButton { get { return m_infoButton; } }

    public UIBaseImage QuarterTypeImage { get { return m_QuarterTypeImage; } }

    /// <summary>
    /// Set by Init and read by the display helpers and the click handlers.
    /// </summary>
    public BaseQuarterLogic Quarter { get; private set; }

    public void Init(BaseQuarterLogic quarter)
    {
        Quarter = quarter;

        if (Quarter != null)
        {
            DisplayQuartetInfo();
            DisplayBuildingInfo();
            DisplayAvailabiltyInfo();

            m_buildButton.OnButtonClick += BuildButton_ClickEvent;
            m_quarterImageButton.OnButtonClick += ImageButton_ClickEvent;
            m_infoButton.OnButtonClick += InfoButton_ClickEvent;
        }
    }


    private void DisplayQuartetInfo()
    {
        m_quarterNameLabel.text = LocMan.GetStr(Quarter.m_item.m_itemNameKey);
        m_quarterImageTexture.TextureId = Quarter.m_item.m_itemId;
        QuarterTypeImage.TextureId = QuarterUtility.GetQuarterTypeTextureId(Quarter.m_item.m_type);
    }

    private void DisplayBuildingInfo()
    {
        m_buildButton.Caption = LocMan.GetStr("start_build");

        // Each cost part gets its own instance of m_resourcePrefab under m_resourceGrid, added in
        // the order gold, silver, then price items. Each instance has EnableLack on and
        // EnablePrice off.
        if (Quarter.m_item.m_priceReal > 0)
        {
            UIResourceItem UIgold = Drameren.Tools.Instantiate(m_resourcePrefab.gameObject, m_resourceGrid.gameObject).GetComponent<UIResourceItem>();
            UIgold.EnableLack = true;
            UIgold.EnablePrice = false;
            UIgold.Init(UIResourceItem.GOLD, Quarter.m_item.m_priceReal);

            // The background depends on the gold cost alone, so a quarter priced only in silver
            // keeps the blue button.
            m_buildButtonBackground.spriteName = BUILD_BUTTON_BACKGROUND_GOLD;
        }
        else
        {
            m_buildButtonBackground.spriteName = BUILD_BUTTON_BACKGROUND_BLUE;
        }

        if (Quarter.m_item.m_priceGame > 0)
        {
            UIResourceItem UIsilver = Drameren.Tools.Instantiate(m_resourcePrefab.gameObject, m_resourceGrid.gameObject).GetComponent<UIResourceItem>();
            UIsilver.EnableLack = true;
            UIsilver.EnablePrice = false;
            UIsilver.Init(UIResourceItem.SILVER, Quarter.m_item.m_priceGame);
        }

        // The delivery time goes to the separate m_ClockItem rather than into the grid;
        // m_deliveryTime is read as seconds and formatted by GetHHMMSStime.
        m_ClockItem.Init(string.Empty, 900001, Drameren.Tools.GetHHMMSStime(TimeSpan.FromSeconds(Quarter.m_item.m_deliveryTime)));

        if (Quarter.m_item.m_priceItems.Length > 0)
        {
            foreach (var item in Quarter.m_item.m_priceItems)
            {
                UIResourceItem UIitem = Drameren.Tools.Instantiate(m_resourcePrefab.gameObject, m_resourceGrid.gameObject).GetComponent<UIResourceItem>();
                UIitem.EnableLack = true;
                UIitem.EnablePrice = false;
                UIitem.Init(item.m_ItemId, item.m_Amount);
            }
        }

        // Asks the grid to lay out the entries that were just added.
        m_resourceGrid.repositionNow = true;
    }

    private void DisplayAvailabiltyInfo()
    {
        var error = new OptionalOut<GameError>();
        // When the check fails without filling error, m_unavailableLevel keeps whatever text it
        // had before.
        var available = Quarter.CityScreenLogic.CheckStartBuildingQuarter(Quarter.m_id, error);

        if (available == true)
        {
            m_unavailableGroup.SetActive(false);
        }
        else
        {
            m_unavailableGroup.SetActive(true);

            if(error.Value!=null)
            {
                m_unavailableLevel.text = error.Value.GetMessage();
            }
        }
    }

    private void InfoButton_ClickEvent(UIBaseControl data)
    {
        if (Quarter != null)
        {
            // Lab quarters open UILabInfoWindow with its bottom button hidden. Every other type
            // gets a message built from the city logic and the quarter item.
            if (Quarter.m_item.m_type == QuarterItem.QuarterType.Lab)
            {
                UILabInfoWindow.Context context = new UILabInfoWindow.Context();
                context.m_HideBottomButton = true;
                WindowsManager.Instance.OpenWindow("UILabInfoWindow", context, true, false);
            }
            else
            {
                string msg = QuarterUtility.BuildQuarterInfoMessage(Quarter.CityScreenLogic, Quarter.m_item);
                UiUtility.ShowMessage(msg);
            }
        }
    }

    /// <summary>
    /// The image and the build button lead to the same request, so subscribers cannot tell which
    /// one was clicked.
    /// </summary>
    private void ImageButton_ClickEvent(UIBaseControl sender)
    {
        if (BuildRequestEvent != null)
        {
            BuildRequestEvent(this);
        }
    }

    private void BuildButton_ClickEvent(UIBaseControl sender)
    {
        if (BuildRequestEvent != null)
        {
            BuildRequestEvent(this);
        }
    }
}
