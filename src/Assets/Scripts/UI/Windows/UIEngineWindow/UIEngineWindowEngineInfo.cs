/*
 * Shows the description, picture and modification rating for the object in Data, choosing the
 * display from its runtime type. While an engine is shown, this widget listens for that engine's
 * modification upgrades. On each upgrade it animates the rating to the new level, plays the
 * install animation and replays every tweener on the main image. The handler is removed in
 * OnDataChanging and added again in OnDataChanged.
 */
using UnityEngine;

public class UIEngineWindowEngineInfo : UIDataWidget<object>
{
    #region Editor

    #region Exposed

    [SerializeField]
    private UILabel m_DescriptionLabel;
    [SerializeField]
    private UIBaseImage m_MainImage;
    [SerializeField]
    private UIEngineWindowRating m_Rating;
    [SerializeField]
    private UIEngineWindowInstallAnimation m_InstallAnimation;
    #endregion

    #endregion

    #region Properties

    public UILabel DescriptionLabel { get { return m_DescriptionLabel; } }
    public UIBaseImage MainImage { get { return m_MainImage; } }
    public UIEngineWindowRating Rating { get { return m_Rating; } }
    public UIEngineWindowInstallAnimation InstallAnimation { get { return m_InstallAnimation; } }

    #endregion

    #region Methods
    protected override void OnInitialize()
    {
        base.OnInitialize();
    }

    protected override void OnDataChanging()
    {
        base.OnDataChanging();

        // Unsubscribes from the engine held in Data, balancing the subscription made in
        // OnDataChanged.
        if (Data is TransportEngine)
        {
            var engine = Data as TransportEngine;
            engine.Modification.UpgradeEvent -= OnEngineModificationChanged;
        }
    }

    protected override void OnDataChanged()
    {
        base.OnDataChanged();

        if (Data is TransportEngine)
        {
            var engine = Data as TransportEngine;
            engine.Modification.UpgradeEvent += OnEngineModificationChanged;
        }

        // The first match wins, so anything that is a TransportItem never reaches the BaseItem
        // branch; null and other types clear the widget.
        if (Data is TransportEngine)
            DisplayEngineContent(Data as TransportEngine);
        else if (Data is TransportItem)
            DisplayEngineItemContent(Data as TransportItem);
        else if (Data is TransportWagon)
            DisplayWagonContent(Data as TransportWagon);
        else if (Data is BaseItem)
            DisplayBaseItemContent(Data as BaseItem);
        else
            DisplayEmpty();
    }

    private void OnEngineModificationChanged(EngineModification sender)
    {
        if (Data is TransportEngine)
        {
            var engine = Data as TransportEngine;
            // Reads the level after the upgrade and animates to it; the third argument is true
            // only when the inventory back is Gold.
            Rating.SetValueWithAnimation(engine.Modification.Level, engine.Modification.MaxLevel, engine.ItemData.m_InventoryBack == ItemInventoryBack.Gold);

            // The animation info is cached again right before each play.
            InstallAnimation.CacheAnimationInfo();
            InstallAnimation.PlayAnimation();

            foreach (var tweener in MainImage.GetComponents<UITweener>())
            {
                // Resetting before Play makes each upgrade restart the tweens from their
                // beginning.
                tweener.Reset();
                tweener.Play(true);
            }
        }
    }

    private void DisplayEngineContent(TransportEngine engine)
    {
        DescriptionLabel.text = LocMan.GetStr(engine.ItemData.m_itemDescriptionKey);
        MainImage.TextureId = engine.ItemData.m_itemId;
        // Only engines get a real rating; every other type passes 0 of 0 without the Gold flag.
        Rating.SetValue(engine.Modification.Level, engine.Modification.MaxLevel, engine.ItemData.m_InventoryBack == ItemInventoryBack.Gold);
    }

    private void DisplayEngineItemContent(TransportItem item)
    {
        DescriptionLabel.text = LocMan.GetStr(item.m_itemDescriptionKey);
        MainImage.TextureId = item.m_itemId;
        Rating.SetValue(0, 0, false);
    }

    private void DisplayWagonContent(TransportWagon wagon)
    {
        DescriptionLabel.text = LocMan.GetStr(wagon.ItemData.m_itemDescriptionKey);
        MainImage.TextureId = wagon.ItemData.m_itemId;
        Rating.SetValue(0, 0, false);
    }

    private void DisplayBaseItemContent(BaseItem item)
    {
        DescriptionLabel.text = LocMan.GetStr(item.m_itemDescriptionKey);
        MainImage.TextureId = item.m_itemId;
        Rating.SetValue(0, 0, false);
    }

    private void DisplayEmpty()
    {
        DescriptionLabel.text = string.Empty;
        MainImage.TextureId = 0;
        Rating.SetValue(0, 0, false);
    }
    #endregion
}
