/*
 * Shop entry for the lab. Start points the quarter image at a fixed texture path and subscribes
 * the buy and info buttons to the same handlers. As a result, both buttons open UILabInfoWindow
 * with no context, and both pass tooltip requests to OnTooltip.
 */
using UnityEngine;

public class ShopItemLab : MonoBehaviour
{
    [SerializeField]
    private UIBaseButton m_infoButton;

    [SerializeField]
    private UIBaseButton m_buyButton;

    [SerializeField]
    private UILabel m_itemNameLabel;

    [SerializeField]
    private UIPricePanel m_PricePanel;

    [SerializeField]
    private GameObject m_BaseSprite;

    [SerializeField]
    private GameObject m_disablePanel;

    [SerializeField]
    private UILabel m_disableText;

    [SerializeField]
    private Transform m_HighlightPointerAnchor;

    [SerializeField]
    private GameObject m_HighlightObject;

    [SerializeField]
    private GameObject m_TopCableFix;

    [SerializeField]
    public GameObject m_GoldBackground;

    [SerializeField]
    private UITexturePlus m_QuarterImage;

    public UIBaseButton BuyButton
    {
        get
        {
            return m_buyButton;
        }
    }

    public BaseItem ItemData
    {
        get; private set;
    }

    /// <summary>
    /// Inverted flag: true means the top cable fix object is inactive, and setting it activates or
    /// deactivates that object.
    /// </summary>
    public bool DisableTopCableFix
    {
        get
        {
            return !m_TopCableFix.activeSelf;
        }
        set
        {
            m_TopCableFix.gameObject.SetActive(!value);
        }
    }

    public IdToBuildingTextureMapper m_IdToBuildingTextureMapper;
    public Transform m_FlyShieldPosition;

    public bool AutoUse { get; set; }

    public bool UsePurchaseAlert { get; set; }

    public bool ActiveInfoButton { get; private set; }

    /// <summary>
    /// Registers delegates
    /// </summary>
    public void Start()
    {
        BuyButton.OnButtonClick += OnButtonClicked;
        m_infoButton.OnButtonClick += OnButtonClicked;

        BuyButton.OnTooltipShow += OnTooltip;
        m_infoButton.OnTooltipShow += OnTooltip;

        string textureName = "Textures/MineAndQuarters/lab";
        m_QuarterImage.TextureName = textureName;
    }

    /// <summary>
    /// General buy and info button click handler
    /// </summary>
    /// <param name="button">Button.</param>
    private void OnButtonClicked(UIBaseControl button)
    {
        // Both buttons end here, so buying and asking for info behave the same.
        WindowsManager.Instance.OpenWindow("UILabInfoWindow", null, true, false);
    }

    /// <summary>
    /// A show request displays the localized description of ItemData only when ItemData is set,
    /// ActiveInfoButton is true and a tooltip camera exists. A hide request hides the tooltip
    /// whenever a camera exists, without those checks.
    /// </summary>
    private void OnTooltip(UIBaseControl arg1, bool show)
    {
        if (show)
        {
            if (ItemData == null)
            {
                return;
            }

            if (!ActiveInfoButton)
            {
                return;
            }

            if (GUIManager.Instance.TooltipCamera != null)
            {
                GUIManager.Instance.TooltipCamera.ShowTooltipWithText(LocMan.GetStr(ItemData.m_itemDescriptionKey));
            }
        }
        else
        {
            if (GUIManager.Instance.TooltipCamera != null)
            {
                GUIManager.Instance.TooltipCamera.HideTooltipWithText();
            }
        }
    }
}
