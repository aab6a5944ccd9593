/*
 * Displays one selectable entry of a crafting list (a recipe, an engine, a wagon, any other item,
 * or nothing) and runs the crafting, assembling or buying action for it. OnDataChanged picks a
 * Display method by the runtime type of Data. Each Display method sets m_Purchasable, fills the
 * image, name and count, and fills the price area. It then calls RefreshLockObjects, which reads
 * m_Purchasable to choose the button style. Clicks on the action button read the same flag to
 * choose between crafting or assembling and purchasing. Every action plays a sound and the craft
 * animation on success, and on failure hands the error to GameErrorHandler, which may retry it.
 */
using Drameren;
using UnityEngine;

public class UICraftWindowItemSelectorItem : UIDataWidget<object>
{
    [SerializeField] private UIBaseImage    m_MainImage;
    [SerializeField] private UILabel        m_NameLabel;
    [SerializeField] private UILabel        m_MessageLabel;
    [SerializeField] private UILabel        m_LockLabel;
    [SerializeField] private UIStyleButton  m_ActionButton;
    [SerializeField] private UIBaseButton   m_InfoButton;
    [SerializeField] private UIBaseButton   m_LockButton;
    [SerializeField] private UIResourceList m_Resources;
    [SerializeField] private GameObject     m_LockObject;
    [SerializeField] private UIEngineWindowInstallAnimation m_CraftAnimation;
    [SerializeField] private GameObject[]   m_CraftAnimationTweens;
    [SerializeField] private UIObjectsCountWidget m_ObjectsCount;

    /// <summary>
    /// True only for an engine or wagon that cannot be assembled; each Display method sets it
    /// before RefreshLockObjects and the click handler read it.
    /// </summary>
    private bool m_Purchasable;

    public UIBaseImage MainImage { get { return m_MainImage; } }
    public UILabel NameLabel { get { return m_NameLabel; } }
    public UILabel MessageLabel { get { return m_MessageLabel; } }
    public UILabel LockLabel { get { return m_LockLabel; } }
    public UIStyleButton ActionButton { get { return m_ActionButton; } }
    public UIBaseButton InfoButton { get { return m_InfoButton; } }
    public UIBaseButton LockButton { get { return m_LockButton; } }
    public UIResourceList Resources { get { return m_Resources; } }
    public GameObject LockObject { get { return m_LockObject; } }
    public UIEngineWindowInstallAnimation CraftAnimation { get { return m_CraftAnimation; } }
    public GameObject[] CraftAnimationTweens { get { return m_CraftAnimationTweens; } }
    public UIObjectsCountWidget ObjectsCount { get { return m_ObjectsCount; } }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Subscribed once here, so every later click acts on whatever Data holds at click time.
        ActionButton.OnButtonClick += OnActionButtonClicked;
        InfoButton.OnButtonClick += OnInfoButtonClicked;
        LockButton.OnButtonClick += OnLockButtonClicked;
    }

    protected override void OnDataChanged()
    {
        base.OnDataChanged();

        // Each of these types is passed below as a BaseItem, so the BaseItem test must stay last
        // or it would catch the more specific items too.
        if (Data is RecipeItem)
        {
            DisplayRecipeItem(Data as RecipeItem);
        }
        else if (Data is TransportItem)
        {
            DisplayEngineItem(Data as TransportItem);
        }
        else if (Data is WagonItem)
        {
            DisplayWagonItem(Data as WagonItem);
        }
        else if (Data is BaseItem)
        {
            DisplayBaseItem(Data as BaseItem);
        }
        else
        {
            DisplayEmpty();
        }
    }

    private void OnActionButtonClicked(UIBaseControl sender)
    {
        // When not purchasable, a plain BaseItem or empty data matches no branch, so the click
        // does nothing.
        if (!m_Purchasable)
        {
            if (Data is RecipeItem)
            {
                CraftRecipe(Data as RecipeItem);
            }
            else if (Data is TransportItem)
            {
                AssembleEngine(Data as TransportItem);
            }
            else if (Data is WagonItem)
            {
                AssembleWagon(Data as WagonItem);
            }
        }
        else
        {
            var item = Data as BaseItem;
            if (item != null)
            {
                ConfirmAndPurchase(item);
            }
        }
    }
    
    private void ConfirmAndPurchase(BaseItem item)
    {
        // If there is still waiting cooldown - don't confirm.
        if (LimitedPurchasesManager.Instance.GetCurrentPurchasingCooldownInSeconds(item) > 0f) { return; }
        // The confirmation window is shown only when confirmations are unlocked and enabled and
        // the item has a real-money price above zero; otherwise the purchase runs at once.
        if (!GUIManager.Instance.PurchaseConfirmLocked && GUIManager.Instance.PurchaseConfirmEnabled && item.m_priceReal > 0)
        {
            UiUtility.ShowPurchaseConfirmWindow(() => { PurchaseItem(item); });
        }
        else
        {
            PurchaseItem(item);
        }
    }

    private void OnInfoButtonClicked(UIBaseControl sender)
    {
        // Passes Data as it is, whatever its type, including null.
        UiUtility.ShowObjectInformationWindow(Data);
    }

    /// <summary>
    /// Repeats the unlock check on demand; if the item is still locked, the error is shown, with no
    /// callback and so no retry.
    /// </summary>
    private void OnLockButtonClicked(UIBaseControl sender)
    {
        var item = Data as BaseItem;

        if (item != null)
        {
            OptionalOut<GameError> error = new OptionalOut<GameError>();
            if (!item.CheckUnlock(error))
            {
                GameErrorHandler.Handle(error.Value, null);
            }
        }
    }

    /// <summary>
    /// Recipes are never bought and get no info button, and the count widget shows the item looked
    /// up from the recipe's first reward id rather than the recipe itself.
    /// </summary>
    private void DisplayRecipeItem(RecipeItem item)
    {
        m_Purchasable = false;
        InfoButton.gameObject.SetActive(false);

        MainImage.TextureId = item.m_itemId;
        NameLabel.text = LocMan.GetStr(item.m_itemNameKey);
        ObjectsCount.Data = PrefabData<ItemManager>.Instance.GetItem(item.GetFirstRewardItemId());

        RefreshCraftInfo(item.GetStartCraftPay());
        RefreshLockObjects(item);
    }

    private void DisplayEngineItem(TransportItem item)
    {
        // An engine that cannot be assembled shows its purchase price and a buy caption instead of
        // its assembly cost, and a click then buys it.
        m_Purchasable = !item.IsAssemblable();
        InfoButton.gameObject.SetActive(true);

        MainImage.TextureId = item.m_itemId;
        NameLabel.text = LocMan.GetStr(item.m_itemNameKey);
        ObjectsCount.Data = item;

        if (!m_Purchasable)
            RefreshCraftInfo(item.GetAssemblePay());
        else
            RefreshPurchaseInfo(item.GetPrice());
        RefreshLockObjects(item);
    }

    private void DisplayWagonItem(WagonItem item)
    {
        m_Purchasable = !item.IsAssemblable();
        InfoButton.gameObject.SetActive(true);

        MainImage.TextureId = item.m_itemId;
        NameLabel.text = LocMan.GetStr(item.m_itemNameKey);
        ObjectsCount.Data = item;

        if (!m_Purchasable)
            RefreshCraftInfo(item.GetAssemblePay());
        else
            RefreshPurchaseInfo(item.GetPrice());
        RefreshLockObjects(item);
    }

    private void DisplayBaseItem(BaseItem item)
    {
        m_Purchasable = false;
        InfoButton.gameObject.SetActive(true);

        MainImage.TextureId = item.m_itemId;
        NameLabel.text = LocMan.GetStr(item.m_itemNameKey);
        ObjectsCount.Data = item;

        // Other items show the craft caption with an empty price.
        RefreshCraftInfo(Pay.Empty);
        RefreshLockObjects(item);
    }

    /// <summary>
    /// Leaves the info button in the state that the previous data set.
    /// </summary>
    private void DisplayEmpty()
    {
        m_Purchasable = false;

        MainImage.TextureId = 0;
        NameLabel.text = string.Empty;
        ObjectsCount.Data = null;

        RefreshCraftInfo(Pay.Empty);
        RefreshLockObjects(null);
    }

    /// <summary>
    /// Both refresh methods overwrite the same label, caption and resource list, so whichever runs
    /// last decides what is shown.
    /// </summary>
    private void RefreshCraftInfo(Pay craftPrice)
    {
        MessageLabel.text = LocMan.GetStr("craft_window_price");
        ActionButton.Caption = LocMan.GetStr("craft_btn");
        Resources.Init(craftPrice);
    }

    private void RefreshPurchaseInfo(Pay purchasePrice)
    {
        MessageLabel.text = LocMan.GetStr("price_caption_label");
        ActionButton.Caption = LocMan.GetStr("buy_button");
        Resources.Init(purchasePrice);
    }

    /// <summary>
    /// Sets the lock overlay and the button colour. An unlocked item gets yellow for a purchase
    /// with a real-money price, blue for any other purchase and green for crafting. A locked item
    /// gets gray, with the error message when one is given and an empty label otherwise. Null data
    /// looks unlocked and green.
    /// </summary>
    private void RefreshLockObjects(BaseItem item)
    {
        if (item != null)
        {
            OptionalOut<GameError> error = new OptionalOut<GameError>();
            if (item.CheckUnlock(error))
            {
                LockObject.SetActive(false);
                LockLabel.text = string.Empty;
                if (m_Purchasable)
                {
                    if (item.GetPrice().m_RealMoney > 0)
                    {
                        ActionButton.ApplyStyle(UIStyleButton.YELLOW_STYLE);
                    }
                    else
                    {
                        ActionButton.ApplyStyle(UIStyleButton.BLUE_STYLE);
                    }
                }
                else
                {   
                    ActionButton.ApplyStyle(UIStyleButton.GREEN_STYLE);
                }
            }
            else if (error.Value != null)
            {
                LockObject.SetActive(true);
                LockLabel.text = error.Value.GetMessage();
                ActionButton.ApplyStyle(UIStyleButton.GRAY_STYLE);
            }
            else
            {
                LockObject.SetActive(true);
                LockLabel.text = string.Empty;
                ActionButton.ApplyStyle(UIStyleButton.GRAY_STYLE);
            }
        }
        else
        {
            LockObject.SetActive(false);
            LockLabel.text = string.Empty;
            ActionButton.ApplyStyle(UIStyleButton.GREEN_STYLE);
        }
    }

    private void CraftRecipe(RecipeItem item)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        // Crafts a single unit; a null result means failure, and the reason is in error.
        CraftResult result =  GameManager.Instance.CraftController.CraftRecipe(item, 1, error);
        if (result != null)
        {
            SoundManager.Instance.PlaySound("sfx_010");
            PlayAnimation();
        }
        else
        {
            // When the handler reports Recovered, the whole call is repeated, so a repeated
            // failure comes back to the handler again.
            GameErrorHandler.Handle(error.Value, (GameErrorHandleResult handleResult) =>
            {
                if (handleResult == GameErrorHandleResult.Recovered)
                {
                    CraftRecipe(item);
                }
            });
        }
    }

    private void AssembleEngine(TransportItem item)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        AssembleResult result =  TransportManager.Instance.CraftController.AssembleEngine(item, 1, error);
        if (result != null)
        {
            // The success sound depends on the transport type: Air and Water each have their own,
            // and every other type uses the last one.
            if (item.m_transportType == TransportType.Air)
            {
                SoundManager.Instance.PlaySound("sfx_015");
            }
            else if (item.m_transportType == TransportType.Water)
            {
                SoundManager.Instance.PlaySound("sfx_007");
            }
            else
            {
                SoundManager.Instance.PlaySound("sfx_006");
            }
            PlayAnimation();
        }
        else
        {
            GameErrorHandler.Handle(error.Value, (GameErrorHandleResult handleResult) =>
            {
                if (handleResult == GameErrorHandleResult.Recovered)
                {
                    AssembleEngine(item);
                }
            });
        }
    }
    
    private void PurchaseItem(BaseItem item)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        // Returns a bool rather than a result object; the purchase is booked under the shop
        // context.
        bool isOk = Tools.PurchaseItem(item, GameTransactionContextType.shop, "shop", error);

        if (isOk)
        {
            SoundManager.Instance.PlaySound("sfx_010");
            PlayAnimation();
        }
        else
        {
            GameErrorHandler.Handle(error.Value, (GameErrorHandleResult result) =>
            {
                if (result == GameErrorHandleResult.Recovered)
                {
                    PurchaseItem(item);
                }
            });
        }
    }

    private void AssembleWagon(WagonItem item)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        // Handled like AssembleEngine but with a single success sound for every wagon.
        AssembleResult result =  TransportManager.Instance.CraftController.AssembleWagon(item, 1, error);
        if (result != null)
        {
            SoundManager.Instance.PlaySound("sfx_010");
            PlayAnimation();
        }
        else
        {
            GameErrorHandler.Handle(error.Value, (GameErrorHandleResult handleResult) =>
            {
                if (handleResult == GameErrorHandleResult.Recovered)
                {
                    AssembleWagon(item);
                }
            });
        }
    }

    private void PlayAnimation()
    {
        // Animation info is cached just before playing.
        CraftAnimation.CacheAnimationInfo();
        CraftAnimation.PlayAnimation();

        foreach (GameObject tween in CraftAnimationTweens)
        {
            foreach (UITweener tweener in tween.GetComponentsInChildren<UITweener>())
            {
                // Each tweener is reset before it plays forward, so a repeated action restarts the
                // tweens from their start.
                tweener.Reset();
                tweener.Play(true);
            }
        }
    }
}
