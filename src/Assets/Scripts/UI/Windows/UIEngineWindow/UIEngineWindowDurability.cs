/*
 * Draws the durability bar for the object in Data in one of three modes: plain current and
 * maximum, a preview for a heal amount, or a preview for an engine modification level. While a
 * live engine or wagon is the Data, its damage events are observed. Those events, and changes to
 * Mode, HealPoints or ModificationLevel, only set a pending flag, so Update redraws at most once
 * per frame. Refresh picks a display method from the runtime type of Data, and each method hands
 * numbers to the health bar widget.
 */
using UnityEngine;

public class UIEngineWindowDurability : UIDataWidget<object>
{
	public enum DisplayMode
    {
        Normal,
        Modification,
        Heal
    }

    #region Editor

    #region Exposed
    [SerializeField] private UILabel m_CaptionLabel;
    [SerializeField] private UIEngineWindowHealthBar m_HealthBar;
    #endregion

    #endregion

    #region Fields
    /// <summary>
    /// Starts as Normal, the first enum member.
    /// </summary>
    private DisplayMode m_Mode;
    private int m_HealPoints;
    private int m_ModificationLevel;

    /// <summary>
    /// Set by the setters and the event handlers, then cleared by Update after it redraws, so
    /// several changes in one frame cost a single Refresh.
    /// </summary>
    private bool m_PendingRefreshFlag;
    #endregion

    #region Properties
    public UILabel CaptionLabel { get { return m_CaptionLabel; } }
    public UIEngineWindowHealthBar HealthBar { get { return m_HealthBar; } }

    public int HealPoints
    {
        get { return m_HealPoints; }
        set
        {
            // Equal values are ignored, and a new value triggers a redraw only in Heal mode, the
            // only mode that reads it.
            if (m_HealPoints != value)
            {
                m_HealPoints = value;
                if (Mode == DisplayMode.Heal)
                    m_PendingRefreshFlag = true;
            }
        }
    }

    public int ModificationLevel
    {
        get { return m_ModificationLevel; }
        set
        {
            if (m_ModificationLevel != value)
            {
                // Only Modification mode reads this value, so the other modes skip the redraw.
                m_ModificationLevel = value;
                if (Mode == DisplayMode.Modification)
                    m_PendingRefreshFlag = true;
            }
        }
    }

    public DisplayMode Mode
    {
        get { return m_Mode; }
        set
        {
            if (m_Mode != value)
            {
                m_Mode = value;
                // Any mode change redraws, because each mode draws the bar differently.
                m_PendingRefreshFlag = true;
            }
        }
    }
    #endregion

    #region Methods
    protected override void OnInitialize()
    {
        base.OnInitialize();

        CaptionLabel.text = LocMan.GetStr("transinfo_win_par_reliability"); 
    }

    protected override void OnDataChanging()
    {
        base.OnDataChanging();

        // Removes the handlers that StartObserving added to the object now held in Data, balancing
        // the subscription made in OnDataChanged.
        FinishObserving();
    }

    protected override void OnDataChanged()
    {
        base.OnDataChanged();

        StartObserving();
        // Redraws at once rather than waiting for Update, so the new object shows in the same
        // frame.
        Refresh();
    }

    private void Update()
    {
        // Coalesces every change flagged since the last frame into one redraw.
        if (m_PendingRefreshFlag)
        {
            Refresh();
            m_PendingRefreshFlag = false;
        }
    }

    private void StartObserving()
    {
        // Only engines and wagons are subscribed to; item types are not observed.
        if (Data is TransportEngine)
        {
            var engine = Data as TransportEngine;
            engine.CurrentDamageChangeEvent += 
                Damage_DamageChangeEvent;
            engine.MaxDamageChangeEvent +=
                Damage_MaxDamageChangeEvent;
        }
        else if (Data is TransportWagon)
        {
            var wagon = Data as TransportWagon;
            wagon.CurrentDamageChangeEvent += 
                Damage_DamageChangeEvent;
            wagon.MaxDamageChangeEvent +=
                Damage_MaxDamageChangeEvent;
        }
    }

    private void FinishObserving()
    {
        if (Data is TransportEngine)
        {
            var engine = Data as TransportEngine;
            engine.CurrentDamageChangeEvent -=
                Damage_DamageChangeEvent;
            engine.MaxDamageChangeEvent -=
                Damage_MaxDamageChangeEvent;
        }
        else if (Data is TransportWagon)
        {
            var wagon = Data as TransportWagon;
            wagon.CurrentDamageChangeEvent -=
                Damage_DamageChangeEvent;
            wagon.MaxDamageChangeEvent -=
                Damage_MaxDamageChangeEvent;
        }
    }

    /// <summary>
    /// Both handlers ignore the sender and the value and just defer a full redraw to Update.
    /// </summary>
    void Damage_MaxDamageChangeEvent(object sender, int damage)
    {
        m_PendingRefreshFlag = true;
    }

    void Damage_DamageChangeEvent(object sender, int damage)
    {
        m_PendingRefreshFlag = true;
    }

    private void Refresh()
    {
        // Null and unrecognised types both draw an empty 0/0 bar.
        if (Data == null)
            DisplayEmptyContent();
        else if (Data is TransportEngine)
            DisplayEngineContent(Data as TransportEngine);
        else if (Data is TransportWagon)
            DisplayWagonContent(Data as TransportWagon);
        else if (Data is TransportItem)
            DisplayEngineItemContent(Data as TransportItem);
        else if (Data is WagonItem)
            DisplayWagonItemContent(Data as WagonItem);
        else
            DisplayEmptyContent();
    }

    private void DisplayEmptyContent()
    {
        HealthBar.DisplayNormalContent(0, 0);
    }

    private void DisplayEngineContent(TransportEngine engine)
    {
        // Non-damageable objects get a 0/0 bar in every mode.
        if (engine.Damageable)
        {
            if (Mode == DisplayMode.Heal)
            {
                HealthBar.DisplayHealContent(engine.MaxDamage, engine.GetCurrentDurability(), HealPoints);
            }
            else if (Mode == DisplayMode.Modification)
            {
                // The preview never goes below the installed level: with ModificationLevel 1 and
                // the engine already at 2, level 2 is used.
                int level = Mathf.Max(ModificationLevel, engine.Modification.Level);
                int durability = GetDurabilityForModificaton(engine, level);
                // Passes that level's durability, the current MaxDamage, and the level's
                // durability minus CurrentDamage, for example 500 - 120 = 380.
                HealthBar.DisplayModificationContent(durability, engine.MaxDamage, durability - engine.CurrentDamage);
            }
            else
            {
                HealthBar.DisplayNormalContent(engine.MaxDamage, engine.GetCurrentDurability());
            }
        }
        else
        {
            HealthBar.DisplayNormalContent(0, 0);
        }
    }

    private void DisplayWagonContent(TransportWagon wagon)
    {
        if(wagon.Damageable)
        {
            if (Mode == DisplayMode.Heal)
            {
                HealthBar.DisplayHealContent(wagon.MaxDamage, wagon.GetCurrentDurability(), HealPoints);
            }
            else if (Mode == DisplayMode.Modification)
            {
                // Wagons get no modification preview here, so this mode draws the same as Normal.
                HealthBar.DisplayNormalContent(wagon.MaxDamage, wagon.GetCurrentDurability());
            }
            else
            {
                HealthBar.DisplayNormalContent(wagon.MaxDamage, wagon.GetCurrentDurability());
            }
        }
        else
        {
            HealthBar.DisplayNormalContent(0, 0);
        }
    }

    private void DisplayEngineItemContent(TransportItem item)
    {
        // Item definitions carry no damage, so the bar shows their durability as both maximum and
        // current.
        if (Mode == DisplayMode.Heal)
        {
            HealthBar.DisplayNormalContent(item.m_Durability, item.m_Durability);
        }
        else if (Mode == DisplayMode.Modification)
        {
            // Shows the previewed level's durability against the level-0 base durability, with no
            // damage subtracted.
            int zeroDurability = GetDurabilityForModificaton(item, 0);
            int durability = GetDurabilityForModificaton(item, ModificationLevel);
            HealthBar.DisplayModificationContent(durability, zeroDurability, durability);
        }
        else
        {
            HealthBar.DisplayNormalContent(item.m_Durability, item.m_Durability);
        }
    }

    private void DisplayWagonItemContent(WagonItem item)
    {
        HealthBar.DisplayNormalContent(item.m_Durability, item.m_Durability);
    }

    private int GetDurabilityForModificaton(TransportEngine engine, int modificationLevel)
    {
        // The value comes straight from the engine's per-level modification parameters.
        var par = engine.Modification.GetParametersForLevel(modificationLevel);
        return par.m_Durability;
    }

    private int GetDurabilityForModificaton(TransportItem item, int modificationLevel)
    {
        // Level 0, or an item with no modification ids, falls back to the base durability.
        if (modificationLevel > 0 && item.m_ModificationItemIds.Length > 0)
        {
            // Level n uses the (n-1)th id, clamped to the last one: level 3 with two ids picks
            // index 1.
            var i = Mathf.Clamp(modificationLevel - 1, 0, item.m_ModificationItemIds.Length - 1);
            var modItemId = item.m_ModificationItemIds[i];

            // If the id does not resolve to an EngineModificationItem, the base durability below
            // is returned instead.
            var modItem = PrefabData<ItemManager>.Instance.GetItem(modItemId) as EngineModificationItem;
            if (modItem != null)
            {
                return modItem.m_Durability;
            }
        }

        return item.m_Durability;
    }
    #endregion
}
