/*
 * Shows the reward for fully upgrading the transport engine given in ContextData. OnOpened fills
 * the window through Refresh and then subscribes the two buttons. Refresh sets the texts and
 * animates the engine rating. It then asks the modification controller whether the reward can be
 * claimed, styles the button and medal to match, and lists the reward through DisplayReward. The
 * main button tries the claim and closes the window only when the claim returns a result.
 */
using UnityEngine;
using Drameren;

public class UITransportUpgradeRewardWindow : UIBaseWindow
{
    public class ContextData : WindowContext
    {
        public TransportEngine m_Engine;

        /// <summary>
        /// The window reads m_Engine from the context without checking it, so a context is accepted
        /// only when it has an engine.
        /// </summary>
        public override bool IsValid()
        {
            return m_Engine != null;
        }
    }

    private const float AnimationDelay = 0.5f;
    private const float AnimationInterval = 0.2f;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;
    [SerializeField]
    private UILabel m_MessageLabel;
    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UISpriteButton m_MainButton;

    [SerializeField]
    private UITexturePlus m_MedalTexture;
    [SerializeField]
    private GameObject m_MedalObject;
    [SerializeField]
    private UIEngineWindowRating m_Rating;

    [SerializeField]
    private Transform m_RewardContainer;
    [SerializeField]
    private GameObject m_RewardItemPrefab;

    /// <summary>
    /// The medal is drawn fully opaque when the reward can be claimed and at half alpha otherwise.
    /// </summary>
    private static readonly Color SolidColor = new Color(1, 1, 1, 1);
    private static readonly Color SemitransparentColor = new Color(1, 1, 1, 0.5f);

    public UIWindowCaption WindowCaption { get { return m_WindowCaption; } }
    public UILabel MessageLabel { get { return m_MessageLabel; } }
    public UIBaseButton CloseButton { get { return m_CloseButton; } }
    public UISpriteButton MainButton { get { return m_MainButton; } }
    public UITexturePlus MedalTexture { get { return m_MedalTexture; } }
    public GameObject MedalObject { get { return m_MedalObject; } }
    public UIEngineWindowRating Rating { get { return m_Rating; } }
    public Transform RewardContainer { get { return m_RewardContainer; } }
    public GameObject RewardItemPrefab { get { return m_RewardItemPrefab; } }

    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);

        Refresh();

        // Handlers are attached after the first Refresh has filled the window.
        CloseButton.OnButtonClick += CloseButton_ClickEvent;
        MainButton.OnButtonClick += MainButton_ClickEvent;
    }

    private void MainButton_ClickEvent(UIBaseControl sender)
    {
        var contextData = WindowContext as ContextData;
        ClaimMaxUpgradeReward(contextData.m_Engine);
    }

    private void CloseButton_ClickEvent(UIBaseControl sender)
    {
        Close();
    }

    private void ClaimMaxUpgradeReward(TransportEngine engine)
    {
        var gameError = new OptionalOut<GameError>();
        // A null result means the claim did not go through, and the window stays open; gameError
        // is handed to the controller to receive its error.
        var rewardResult = TransportManager.Instance.ModificationController.ClaimMaxUpgradeReward(engine, gameError);
        if (rewardResult == null)
        {
            return;
        }

        Close();
    }

    #region Private Methods

    private void Refresh()
    {
        var contextData = WindowContext as ContextData;
        var engine = contextData.m_Engine;

        WindowCaption.text = LocMan.GetStr("top_upgrade_win_header");
        MainButton.Caption = LocMan.GetStr("collect_button_label");
        MedalTexture.TextureName = "Textures/Dynamic/max_upgrade_medal_256";

        // The rating animation gets the current and max level, AnimationDelay and
        // AnimationInterval; the flag is whether the engine's item has a gold inventory back.
        Rating.SetValueWithAnimationSequence(engine.Modification.Level, engine.Modification.MaxLevel, engine.ItemData.m_InventoryBack == ItemInventoryBack.Gold, AnimationDelay, AnimationInterval);

        var gameError = new OptionalOut<GameError>();
        bool claimAvaliable = TransportManager.Instance.ModificationController.CheckClaimMaxUpgradeReward(engine, gameError);
        if (claimAvaliable)
        {
            MessageLabel.text = LocMan.GetStr("top_upgrade_win_text_get");
            MainButton.SetStyle("green");
            MedalTexture.m_TextureColor = SolidColor;
            // The medal waits the same delay plus one interval per level: for level 5 that is 0.5
            // + 5 * 0.2 = 1.5 seconds.
            PlayMedalAnimation(AnimationDelay + engine.Modification.Level * AnimationInterval);
        }
        else
        {
            MessageLabel.text = LocMan.GetStr("top_upgrade_win_text_upgrade");
            MainButton.SetStyle("gray");
            MedalTexture.m_TextureColor = SemitransparentColor;
        }

        var rewardPay = engine.GetMaxUpgradeRewardPay();
        DisplayReward(rewardPay);
    }

    private void DisplayReward(Pay rewardPay)
    {
        // Old entries are removed first, so repeated calls do not stack widgets.
        RewardContainer.DestroyChildren();

        // One widget is made per positive currency or experience amount, then one per item; zero
        // or negative amounts are skipped.
        if (rewardPay.m_GameMoney > 0)
        {
            var gameMoneyObj = RewardContainer.InstantiateChild(RewardItemPrefab);
            // Names carry a fixed category prefix: 0 for game money, 1 for real money, 2 for
            // experience, and 3_ plus the item id for items.
            gameMoneyObj.name = "0";

            var gameMoneyResource = gameMoneyObj.GetComponent<UIResourceWidget>();
            gameMoneyResource.Display((int)ItemId.Special.GameMoney, rewardPay.m_GameMoney);
        }

        if (rewardPay.m_RealMoney > 0)
        {
            var realMoneyObj = RewardContainer.InstantiateChild(RewardItemPrefab);
            realMoneyObj.name = "1";

            var realMoneyResource = realMoneyObj.GetComponent<UIResourceWidget>();
            realMoneyResource.Display((int)ItemId.Special.RealMoney, rewardPay.m_RealMoney);
        }

        if (rewardPay.m_Experience > 0)
        {
            var experienceObj = RewardContainer.InstantiateChild(RewardItemPrefab);
            experienceObj.name = "2";

            var experienceResource = experienceObj.GetComponent<UIResourceWidget>();
            experienceResource.Display((int)ItemId.Special.Experience, rewardPay.m_Experience);
        }

        // A null item list adds no item widgets.
        if (rewardPay.m_Items != null)
        {
            foreach (var item in rewardPay.m_Items)
            {
                var obj = RewardContainer.InstantiateChild(RewardItemPrefab);
                obj.name = string.Format("3_{0}", item.m_ItemId);

                var resource = obj.GetComponent<UIResourceWidget>();
                resource.Display(item.m_ItemId, item.m_Amount);
            }
        }

        // Reward widgets are laid out 220 units apart along x.
        RewardContainer.ArrangeChildren(new Vector3(220f, 0), true, true);
    }

    private void PlayMedalAnimation(float delay)
    {
        var components = MedalObject.GetComponentsInChildren<UITweener>();
        foreach (var component in components)
        {
            // Each tweener under the medal gets the delay, is reset to its start, and is played
            // forward.
            component.delay = delay;
            component.Reset();
            component.Play(true);
        }
    }

    #endregion
}
