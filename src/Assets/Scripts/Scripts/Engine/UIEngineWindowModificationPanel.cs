/*
 * Shows one of six states of a selected engine modification: empty, preview, installed, install,
 * researched and unresearched. Each Display method sets every widget it owns (three buttons, the
 * image and its back sprite, the message label and the price container), so any state can follow
 * any other without leftovers. There are two layouts. The empty, preview and install states keep
 * the image at IMAGE_POSITION_1 with a centered message, while the installed, researched and
 * unresearched states shift the image to IMAGE_POSITION_2 with a left-pivoted message beside it.
 * Only the install state fills and shows the price row.
 */
using UnityEngine;

public class UIEngineWindowModificationPanel : UIBaseControl
{
    #region Constants

    /// <summary>
    /// Layout 1 places the image further left and higher, and layout 2 moves it right and down.
    /// </summary>
    private readonly static Vector3 IMAGE_POSITION_1 = new Vector3(-460.0f, -394.0f, -5.0f);
    private readonly static Vector3 IMAGE_POSITION_2 = new Vector3(-300.0f, -430.0f, -5.0f);

    /// <summary>
    /// Each back sprite sits 4 units past its image on z. Layout 1 also lowers its back by 36, so
    /// both backs end at y = -430 (-394 - 36 and -430 + 0) and z = -1.
    /// </summary>
    private readonly static Vector3 IMAGE_BACK_POSITION_1 = IMAGE_POSITION_1 + new Vector3(0.0f, -36.0f, 4.0f);
    private readonly static Vector3 IMAGE_BACK_POSITION_2 = IMAGE_POSITION_2 + new Vector3(0.0f, 0.0f, 4.0f);

    /// <summary>
    /// Position 1 is centered and used with the layout 1 states. Positions 2 and 3 are used with
    /// left pivot for layout 2, and 3 sits 30 units higher for the researched and unresearched
    /// states.
    /// </summary>
    private readonly static Vector3 MESSAGE_POSITION_1 = new Vector3(0.0f, -430.0f, -9.0f);
    private readonly static Vector3 MESSAGE_POSITION_2 = new Vector3(-150.0f, -430.0f, -9.0f);
    private readonly static Vector3 MESSAGE_POSITION_3 = new Vector3(-150.0f, -400.0f, -9.0f);

    #endregion

    #region Fields

    [SerializeField]
    private UISprite m_MainImageBackSprite;
    [SerializeField]
    private UIBaseImage m_MainImage;

    [SerializeField]
    private UIBaseButton m_InstallButton;
    [SerializeField]
    private UIBaseButton m_RedirectResearchButton;
    [SerializeField]
    private UIBaseButton m_RedirectModificationButton;

    [SerializeField]
    private UILabel m_MessageLabel;

    [SerializeField]
    private Transform m_ResourcesContainer;

    #endregion

    #region Properties

    public UISprite MainImageBackSprite
    {
        get { return m_MainImageBackSprite; }
    }

    public UIBaseImage MainImage
    {
        get { return m_MainImage; }
    }

    public UIBaseButton InstallButton
    {
        get { return m_InstallButton; }
    }

    public UIBaseButton RedirectResearchButton
    {
        get { return m_RedirectResearchButton; }
    }

    public UIBaseButton RedirectModificationButton
    {
        get { return m_RedirectModificationButton; }
    }

    public UILabel MessageLabel
    {
        get { return m_MessageLabel; }
    }

    public Transform ResourcesContainer
    {
        get { return m_ResourcesContainer; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// With no item selected, everything is hidden except a prompt message, and the image is moved
    /// back to layout 1.
    /// </summary>
    public void DisplayEmptyState()
    {
        InstallButton.gameObject.SetActiveAndUpdateWidgets(false);
        InstallButton.CaptionLabel.text = string.Empty;

        RedirectResearchButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectResearchButton.CaptionLabel.text = string.Empty;

        RedirectModificationButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectModificationButton.CaptionLabel.text = string.Empty;

        MainImageBackSprite.gameObject.SetActive(false);
        MainImageBackSprite.GetComponent<Transform>().localPosition = IMAGE_BACK_POSITION_1;

        MainImage.gameObject.SetActiveAndUpdateWidgets(false);
        MainImage.GetComponent<Transform>().localPosition = IMAGE_POSITION_1;
        // Resets the texture so no earlier item's icon stays assigned while hidden.
        MainImage.TextureId = 0;

        MessageLabel.gameObject.SetActiveAndUpdateWidgets(true);
        MessageLabel.pivot = UIWidget.Pivot.Center;
        MessageLabel.GetComponent<Transform>().localPosition = MESSAGE_POSITION_1;
        MessageLabel.text = LocMan.GetStr("transinfo_win_ups_select_up");

        ResourcesContainer.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// Same layout as the empty state with a different message; the content shows it when Data is a
    /// TransportItem rather than an engine.
    /// </summary>
    public void DisplayPreviewState()
    {
        InstallButton.gameObject.SetActiveAndUpdateWidgets(false);
        InstallButton.CaptionLabel.text = string.Empty;

        RedirectResearchButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectResearchButton.CaptionLabel.text = string.Empty;

        RedirectModificationButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectModificationButton.CaptionLabel.text = string.Empty;

        MainImageBackSprite.gameObject.SetActive(false);
        MainImageBackSprite.GetComponent<Transform>().localPosition = IMAGE_BACK_POSITION_1;

        MainImage.gameObject.SetActiveAndUpdateWidgets(false);
        MainImage.GetComponent<Transform>().localPosition = IMAGE_POSITION_1;
        MainImage.TextureId = 0;

        MessageLabel.gameObject.SetActiveAndUpdateWidgets(true);
        MessageLabel.pivot = UIWidget.Pivot.Center;
        MessageLabel.GetComponent<Transform>().localPosition = MESSAGE_POSITION_1;
        MessageLabel.text = LocMan.GetStr("transinfo_win_ups_need_craft_first");

        ResourcesContainer.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// For an installed item only the image, back sprite and a left-pivoted description are shown,
    /// and no button is offered.
    /// </summary>
    public void DisplayInstalledState(EngineModificationItem modificationItem)
    {
        InstallButton.gameObject.SetActiveAndUpdateWidgets(false);
        InstallButton.CaptionLabel.text = string.Empty;

        RedirectResearchButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectResearchButton.CaptionLabel.text = string.Empty;

        RedirectModificationButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectModificationButton.CaptionLabel.text = string.Empty;

        MainImageBackSprite.gameObject.SetActive(true);
        MainImageBackSprite.GetComponent<Transform>().localPosition = IMAGE_BACK_POSITION_2;

        MainImage.gameObject.SetActiveAndUpdateWidgets(true);
        MainImage.GetComponent<Transform>().localPosition = IMAGE_POSITION_2;
        // The image texture is looked up by the modification's item id.
        MainImage.TextureId = modificationItem.m_itemId;

        MessageLabel.gameObject.SetActiveAndUpdateWidgets(true);
        MessageLabel.pivot = UIWidget.Pivot.Left;
        MessageLabel.GetComponent<Transform>().localPosition = MESSAGE_POSITION_2;
        MessageLabel.text = LocMan.GetStr("transinfo_win_ups_installed_desc");

        ResourcesContainer.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// For the next-level item ready to install, the install button and price row replace the
    /// message, which is hidden and emptied.
    /// </summary>
    public void DisplayInstallState(EngineModificationItem modificationItem)
    {
        InstallButton.gameObject.SetActiveAndUpdateWidgets(true);
        InstallButton.CaptionLabel.text = LocMan.GetStr("transinfo_win_ups_install_btn");

        RedirectResearchButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectResearchButton.CaptionLabel.text = string.Empty;

        RedirectModificationButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectModificationButton.CaptionLabel.text = string.Empty;

        MainImageBackSprite.gameObject.SetActive(true);
        MainImageBackSprite.GetComponent<Transform>().localPosition = IMAGE_BACK_POSITION_1;

        MainImage.gameObject.SetActiveAndUpdateWidgets(true);
        MainImage.GetComponent<Transform>().localPosition = IMAGE_POSITION_1;
        MainImage.TextureId = modificationItem.m_itemId;

        MessageLabel.pivot = UIWidget.Pivot.Center;
        MessageLabel.gameObject.SetActiveAndUpdateWidgets(false);
        MessageLabel.GetComponent<Transform>().localPosition = MESSAGE_POSITION_1;
        MessageLabel.text = string.Empty;

        ResourcesContainer.gameObject.SetActiveAndUpdateWidgets(true);

        // Rebuilds the price row now that its container is active.
        DisplayInstallPrice(modificationItem);
    }

    /// <summary>
    /// For an item that is researched but not next in line, the redirect-modification button is
    /// shown with the install caption. The message names previousModificationItem, which must
    /// therefore be non-null.
    /// </summary>
    public void DisplayResearchedState(EngineModificationItem modificationItem, EngineModificationItem previousModificationItem)
    {
        InstallButton.gameObject.SetActiveAndUpdateWidgets(false);
        InstallButton.CaptionLabel.text = string.Empty;

        RedirectResearchButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectResearchButton.CaptionLabel.text = string.Empty;

        RedirectModificationButton.gameObject.SetActiveAndUpdateWidgets(true);
        RedirectModificationButton.CaptionLabel.text = LocMan.GetStr("transinfo_win_ups_install_btn");

        MainImageBackSprite.gameObject.SetActive(true);
        MainImageBackSprite.GetComponent<Transform>().localPosition = IMAGE_BACK_POSITION_2;

        MainImage.gameObject.SetActiveAndUpdateWidgets(true);
        MainImage.GetComponent<Transform>().localPosition = IMAGE_POSITION_2;
        MainImage.TextureId = modificationItem.m_itemId;

        MessageLabel.gameObject.SetActiveAndUpdateWidgets(true);
        MessageLabel.pivot = UIWidget.Pivot.Left;
        MessageLabel.GetComponent<Transform>().localPosition = MESSAGE_POSITION_3;
        MessageLabel.text = LocMan.GetStrFormat("transinfo_win_ups_need_another_up", LocMan.GetStr(previousModificationItem.m_itemNameKey));

        ResourcesContainer.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// For an item locked by research, the redirect-research button is shown and the message names
    /// the research that blocks the item.
    /// </summary>
    public void DisplayUnresearchedState(EngineModificationItem modificationItem)
    {
        InstallButton.gameObject.SetActiveAndUpdateWidgets(false);
        InstallButton.CaptionLabel.text = string.Empty;

        RedirectResearchButton.gameObject.SetActiveAndUpdateWidgets(true);
        RedirectResearchButton.CaptionLabel.text = LocMan.GetStr("transinfo_win_ups_research_btn");

        RedirectModificationButton.gameObject.SetActiveAndUpdateWidgets(false);
        RedirectModificationButton.CaptionLabel.text = string.Empty;

        MainImageBackSprite.gameObject.SetActive(true);
        MainImageBackSprite.GetComponent<Transform>().localPosition = IMAGE_BACK_POSITION_2;

        MainImage.GetComponent<Transform>().localPosition = IMAGE_POSITION_2;
        MainImage.gameObject.SetActiveAndUpdateWidgets(true);
        MainImage.TextureId = modificationItem.m_itemId;

        MessageLabel.pivot = UIWidget.Pivot.Left;
        MessageLabel.GetComponent<Transform>().localPosition = MESSAGE_POSITION_3;
        MessageLabel.gameObject.SetActiveAndUpdateWidgets(true);
        MessageLabel.text = LocMan.GetStrFormat("transinfo_win_ups_need_research", GetModificationResearchName(modificationItem));

        ResourcesContainer.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// Clears earlier entries, then adds one UIResourceItem per cost: silver for game money, gold
    /// for real money, and one per entry in m_Items. Example: 500 game money, no real money and two
    /// items give three entries.
    /// </summary>
    private void DisplayInstallPrice(EngineModificationItem modificationItem)
    {
        ResourcesContainer.DestroyChildren();

        Drameren.Pay itemPrice = modificationItem.GetPrice();

        // A currency amount of zero adds no entry.
        if (itemPrice.m_GameMoney > 0)
        {
            GameObject resourceObject = ResourcesContainer.InstantiateChild("Prefabs/GUI/Engine/Install Resource Item");
            UIResourceItem resource = resourceObject.GetComponent<UIResourceItem>();
            resource.Init(UIResourceItem.SILVER, itemPrice.m_GameMoney, false);
        }

        if (itemPrice.m_RealMoney > 0)
        {
            GameObject resourceObject = ResourcesContainer.InstantiateChild("Prefabs/GUI/Engine/Install Resource Item");
            UIResourceItem resource = resourceObject.GetComponent<UIResourceItem>();
            resource.Init(UIResourceItem.GOLD, itemPrice.m_RealMoney, false);
        }

        // A null item list is treated as no items.
        if (itemPrice.m_Items != null)
        {
            foreach (ItemPrice item in itemPrice.m_Items)
            {
                GameObject resourceObject = ResourcesContainer.InstantiateChild("Prefabs/GUI/Engine/Install Resource Item");
                UIResourceItem resource = resourceObject.GetComponent<UIResourceItem>();
                resource.Init(item.m_ItemId, item.m_Amount, false);
            }
        }

        // Lays the entries out in a row, 220 units apart on x.
        ResourcesContainer.ArrangeChildren(new Vector3(220.0f, 0.0f), true, true);
    }

    /// <summary>
    /// Returns the localized name of the first lock research that exists and is not researched,
    /// matching the research the content's redirect button opens. Returns an empty string if every
    /// listed research is done or none is found.
    /// </summary>
    private string GetModificationResearchName(EngineModificationItem modificationItem)
    {
        foreach (int researchId in modificationItem.m_LockParametersEx.m_Researches)
        {
            Research research = ResearchManager.Instance.FindResearch(researchId);

            if (research != null && research.State != ResearchState.Researched)
            {
                return LocMan.GetStr(research.Item.m_itemNameKey);
            }
        }

        return string.Empty;
    }

    #endregion
}
