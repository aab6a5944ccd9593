/*
 * Drives the sprite visuals of the city map. FrameController batches frame and alpha changes as
 * dirty flags, applies them in LateUpdate to its own sprite and to child controllers, and raises
 * OnFrameChanged. BoatFoam polls a parent controller's frame to rotate and stretch foam. Barrier,
 * CircleSpawner, CityBorder and Sprite2D are small standalone helpers for gate animations, pooled
 * water ripples, border sorting and clip frame selection. CityMapSprite builds a city marker from
 * its profile, subscribes to city, quarter and inventory events, and recomputes a shield whose
 * state decides what a click does; CityMapSpriteDummy draws the same marker from serialized fields
 * only.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
[UnityEngine.RequireComponent(typeof(tk2dBaseSprite))]
[UnityEngine.ExecuteInEditMode]
public class FrameController : UnityEngine.MonoBehaviour
{
    [Flags]
    private enum RefreshFlag
    {
        None = 0x0,
        All = -1,
        Frame = 1,
        Color = 2
    }

    public enum FramesType
    {
        Train,
        Wagon,
        WagonFilled,
        Shadow
    }

    public const int SPRITE_NAME_NUM = 2;
    [UnityEngine.SerializeField]
    public tk2dBaseSprite m_Sprite;
    public FrameController.FramesType m_Mode;
    public System.Action<int> OnFrameChanged;
    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<FrameInfo> m_FrameCollection;
    /// <summary>
    /// Child FrameControllers that mirror this one's frame and alpha; filled in Awake and never
    /// contains this component itself.
    /// </summary>
    private System.Collections.Generic.List<FrameController> m_slaveControllerz;
    private int m_Frame;
    private float m_ColorAlpha;
    private FrameController.RefreshFlag m_RefreshFlags;

    /// <summary>
    /// Returns -1 when the list is null, and then every non-negative value fails the value &gt;=
    /// count test in SetFrame.
    /// </summary>
    public int m_FramesInCollection
    {
        get
        {
            return (this.m_FrameCollection != null) ? this.m_FrameCollection.Count : -1;
        }
    }

    /// <summary>
    /// A new component starts with an empty, non-null frame list.
    /// </summary>
    public FrameController()
    {
        this.m_FrameCollection = new System.Collections.Generic.List<FrameInfo>();
        return;
    }

    private void Awake()
    {
        this.m_Sprite = base.GetComponent<tk2dBaseSprite>();
        this.m_slaveControllerz = new System.Collections.Generic.List<FrameController>();
        // GetComponentsInChildren with false skips inactive children but includes this component,
        // which the next line removes so RefreshFrame does not call SetFrame on itself.
        base.GetComponentsInChildren<FrameController>(false, this.m_slaveControllerz);
        this.m_slaveControllerz.Remove(this);
        // The -1 values mean that the first SetFrame with any valid index, including 0, and the
        // first alpha assignment both count as changes and trigger a refresh.
        this.m_Frame = -1;
        this.m_ColorAlpha = -1f;
        return;
    }

    public int GetFramesCount()
    {
        return this.m_FrameCollection.Count;
    }

    public int GetFrame()
    {
        return this.m_Frame;
    }

    /// <summary>
    /// Accepts only indices from 0 up to the smaller of 36 and the last list index. For a 20-entry
    /// list, 19 is accepted, while 20 logs an error and leaves the frame unchanged. Setting the
    /// current frame again does nothing, so neither a refresh nor OnFrameChanged happens.
    /// </summary>
    public void SetFrame(int value)
    {
        if ((((value > 36) || (value < 0)) || (value >= this.m_FramesInCollection)) || (this.m_FrameCollection.Count == 0))
        {
            UnityEngine.Debug.LogError("Trying to set frame off list limits");
        }
        else if (this.m_Frame != value)
        {
            this.m_Frame = value;
            this.m_RefreshFlags = this.m_RefreshFlags | FrameController.RefreshFlag.Frame;
        }
        return;
    }

    public float colorAlpha
    {
        get
        {
            return this.m_ColorAlpha;
        }
        // Only a changed value marks Color dirty; the sprite and the child sprites get the new
        // value in the next LateUpdate, not here.
        set
        {
            if (this.m_ColorAlpha != value)
            {
                this.m_ColorAlpha = value;
                this.m_RefreshFlags = this.m_RefreshFlags | FrameController.RefreshFlag.Color;
            }
            return;
        }
    }

    /// <summary>
    /// Toggling enabled stops LateUpdate while the sprite is off screen. Pending flags are kept and
    /// applied once it is visible again.
    /// </summary>
    private void OnBecameVisible()
    {
        base.enabled = true;
        return;
    }

    private void OnBecameInvisible()
    {
        base.enabled = false;
        return;
    }

    /// <summary>
    /// Color is applied before Frame. Both flags are cleared only after both refreshes have run.
    /// </summary>
    private void LateUpdate()
    {
        if ((this.m_RefreshFlags & FrameController.RefreshFlag.Color) != 0)
        {
            this.RefreshColor();
        }
        if ((this.m_RefreshFlags & FrameController.RefreshFlag.Frame) != 0)
        {
            this.RefreshFrame();
        }
        this.m_RefreshFlags = FrameController.RefreshFlag.None;
        return;
    }

    private void RefreshFrame()
    {
        FrameInfo frameInfo = this.m_FrameCollection[this.m_Frame];
        this.m_Sprite.spriteId = frameInfo.spriteId;
        // A negative x scale mirrors the sprite horizontally, so one sprite can serve for a facing
        // and its mirror image.
        this.m_Sprite.scale = new UnityEngine.Vector3(((float)(frameInfo.flip ? -1 : 1)), 1f, 1f);
        if (this.m_slaveControllerz != null)
        {
            int i = 0;
            int count = this.m_slaveControllerz.Count;
            while (i < count)
            {
                // Children get the index through SetFrame, so each runs its own range check and
                // applies it in its own LateUpdate.
                this.m_slaveControllerz[i].SetFrame(this.m_Frame);
                i++;
            }
        }
        if (this.OnFrameChanged != null)
        {
            this.OnFrameChanged.Invoke(this.m_Frame);
        }
        return;
    }

    private void RefreshColor()
    {
        this.m_Sprite.colorAlpha = this.m_ColorAlpha;
        if (this.m_slaveControllerz != null)
        {
            int i = 0;
            int count = this.m_slaveControllerz.Count;
            while (i < count)
            {
                FrameController slave = this.m_slaveControllerz[i];
                // Alpha is written straight to each child's sprite, bypassing the child's
                // colorAlpha setter and its flag, so the child's m_ColorAlpha keeps its old value.
                slave.m_Sprite.colorAlpha = this.m_ColorAlpha;
                i++;
            }
        }
        return;
    }
}

/// <summary>
/// Shows single frames of a tk2dSpriteAnimation clip chosen by name, without playing the clip.
/// </summary>
public class Sprite2D : tk2dSprite
{
    public tk2dSpriteAnimation anim;
    public int clipIdHD;
    public int clipIdSD;

    public Sprite2D()
    {
    }

    public void SetClipByName(string name)
    {
        int clipId = this.anim.GetClipIdByName(name);
        // An unknown name gives a negative id, and clip 0 is used instead.
        if (clipId < 0)
        {
            clipId = 0;
        }
        this.clipIdHD = clipId;
        this.clipIdSD = clipId;
        // Every clip change resets the sprite to the clip's first frame.
        this.SetFrame(0);
        return;
    }

    public void SetFrame(int currFrame)
    {
        // Only clipIdHD is read. If anim is missing or the id is outside clips, nothing changes.
        // An out-of-range frame shows frame 0 instead; for example, frame 7 of a 5-frame clip
        // shows frame 0.
        if (((this.clipIdHD >= 0) && this.anim) && this.clipIdHD < this.anim.clips.Length)
        {
            if ((currFrame < 0) || (currFrame >= this.anim.clips[this.clipIdHD].frames.Length))
            {
                currFrame = 0;
            }
            this.SetSprite(this.anim.clips[this.clipIdHD].frames[currFrame].spriteCollection, this.anim.clips[this.clipIdHD].frames[currFrame].spriteId);
        }
        return;
    }

    public int GetFramesCount()
    {
        if (((this.clipIdHD >= 0) && this.anim) && this.clipIdHD < this.anim.clips.Length)
        {
            return this.anim.clips[this.clipIdHD].frames.Length;
        }
        // Zero exactly in the cases where SetFrame does nothing.
        return 0;
    }
}

/// <summary>
/// Plays Open and Close clips on the animator and controls a light object: an animation event
/// switches the light on, and Close switches it off.
/// </summary>
public class Barrier : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject m_light;
    private tk2dSpriteAnimator m_Sprite;
    private bool m_isOpened;

    public Barrier()
    {
    }

    private void Awake()
    {
        this.m_Sprite = base.GetComponent<tk2dSpriteAnimator>();
        // Subscribed once in Awake; OnAnimationTrigger receives every event frame of every clip
        // played on this animator.
        this.m_Sprite.AnimationEventTriggered += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.OnAnimationTrigger);
        return;
    }

    public void Open()
    {
        // m_isOpened stops repeated Open calls from restarting the clip; Close uses the same
        // guard.
        if (!this.m_isOpened)
        {
            this.m_isOpened = true;
            this.m_Sprite.Play("Open");
        }
        return;
    }

    public void Close()
    {
        // The light is turned off even when the barrier is already closed.
        this.m_light.SetActive(false);
        if (this.m_isOpened)
        {
            this.m_isOpened = false;
            this.m_Sprite.Play("Close");
        }
        return;
    }

    private void OnAnimationTrigger(tk2dSpriteAnimator sender, tk2dSpriteAnimationClip animationClip, int frame)
    {
        // Only events whose eventInt is 1 turn the light on; other values are ignored, and nothing
        // here turns it off.
        if (animationClip.GetFrame(frame).eventInt == 1)
        {
            this.m_light.SetActive(true);
        }
        return;
    }
}

/// <summary>
/// Rotates and stretches the foam to follow the frame of the parent's FrameController; this needs a
/// parent that has one.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public class BoatFoam : UnityEngine.MonoBehaviour
{
    private FrameController m_frameController;
    private int m_frame;

    public BoatFoam()
    {
    }

    private void Awake()
    {
        this.m_frameController = base.transform.parent.GetComponent<FrameController>();
        this.m_frame = this.m_frameController.GetFrame();
        return;
    }

    private void Update()
    {
        if (GameManager.Instance.IsInitialized)
        {
            // Polls the parent frame on each update and touches the transform only when it differs
            // from the last value seen.
            if (this.m_frame != this.m_frameController.GetFrame())
            {
                this.m_frame = this.m_frameController.GetFrame();
                // Each frame step is 10 degrees clockwise; frame 9 gives -90 degrees.
                float angle = ((float)(-this.m_frame * 10));
                UnityEngine.Quaternion rotation = UnityEngine.Quaternion.AngleAxis(angle, UnityEngine.Vector3.forward);
                base.transform.localRotation = rotation;
                // Width follows a triangle wave over 18 frames. Frame 0 gives 0.5 + |0 - 0.5| =
                // 1.0, frame 9 gives 0.5 + |0.5 - 0.5| = 0.5, and frame 18 returns to 1.0. Only x
                // is replaced; y and z keep their scale.
                float scaleX = (0.500f + UnityEngine.Mathf.Abs((((((float)(this.m_frame % 18)) / 18f)) - 0.500f)));
                UnityEngine.Vector3 scale = base.transform.localScale;
                scale.x = scaleX;
                base.transform.localScale = scale;
            }
        }
        return;
    }
}

/// <summary>
/// At a fixed rate, takes a water circle from the GameManager pool, places it at this object and
/// copies the fade, scale and aspect settings onto it.
/// </summary>
public class CircleSpawner : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject m_CirclePrefab;
    public float m_rate;
    public float m_aspectAngle;
    public bool m_isSpawnInChildren;
    private float m_elapsedTime;
    /// <summary>
    /// The circle takes its alpha from this parent sprite. The field is null when there is no
    /// parent or the parent has no tk2dBaseSprite.
    /// </summary>
    private tk2dBaseSprite m_ParentSprite;
    public float m_startAlpha;
    public float m_fadeTime;
    public float m_startScale;
    public float m_endScale;
    public float m_aspect;

    /// <summary>
    /// Defaults are full opacity, a one-second fade, growth from scale 1 to 2 and aspect 1. m_rate
    /// stays 0, which disables spawning until it is set.
    /// </summary>
    public CircleSpawner()
    {
        this.m_startAlpha = 1f;
        this.m_fadeTime = 1f;
        this.m_startScale = 1f;
        this.m_endScale = 2f;
        this.m_aspect = 1f;
        return;
    }

    private void Awake()
    {
        if (base.transform.parent != null)
        {
            this.m_ParentSprite = base.transform.parent.GetComponent<tk2dBaseSprite>();
        }
        return;
    }

    private void Start()
    {
        return;
    }

    private void Update()
    {
        if (GameManager.Instance.IsInitialized)
        {
            this.m_elapsedTime = this.m_elapsedTime + UnityEngine.Time.deltaTime;
            // m_rate is circles per second: with m_rate 4, a circle spawns once more than 0.25 s
            // has built up. The timer resets to 0 instead of subtracting the interval, so leftover
            // time is lost. The rate test comes first and avoids dividing by zero.
            if ((this.m_rate != 0f) && (this.m_elapsedTime > (1f / this.m_rate)))
            {
                this.m_elapsedTime = 0f;
                // The timer has already been reset, so an empty pool means this interval spawns
                // nothing.
                WaterCircle circle = GameManager.Instance.m_waterCirclesPool.Pull();
                if (circle != null)
                {
                    UnityEngine.Vector3 position = base.transform.position;
                    // The circle gets a fixed z of -0.9, whatever this object's z is.
                    position.z = -0.900f;
                    circle.transform.position = position;
                    if (this.m_isSpawnInChildren)
                    {
                        // Parenting makes the circle move with this object; otherwise it stays
                        // where it spawned.
                        circle.transform.parent = base.transform;
                    }
                    circle.m_startAlpha = this.m_startAlpha;
                    circle.m_startScale = this.m_startScale;
                    circle.m_fadeTime = this.m_fadeTime;
                    circle.m_endScale = this.m_endScale;
                    circle.aspect = this.m_aspect;
                    circle.aspectAngle = this.m_aspectAngle;
                    if (this.m_ParentSprite != null)
                    {
                        circle.alpha = this.m_ParentSprite.color.a;
                    }
                }
            }
        }
        return;
    }
}

/// <summary>
/// In Start, gives every CloudGrid under this object the CityBorder sorting name; grids added after
/// Start are not included.
/// </summary>
public class CityBorder : UnityEngine.MonoBehaviour
{
    private const string SORTING_LAYER_NAME = "CityBorder";
    private CloudGrid[] m_gridList;

    public CityBorder()
    {
    }

    private void Start()
    {
        this.m_gridList = base.transform.GetComponentsInChildren<CloudGrid>();
        int i = 0;
        while (i < this.m_gridList.Length)
        {
            this.m_gridList[i].SetSortingOrderName(SORTING_LAYER_NAME);
            i++;
        }
        return;
    }
}

/// <summary>
/// City marker on the map. Initialize must run first: it sets the sprites and label, and in play
/// mode it links the CityLogic, routes, shield and event handlers that the shield refresh and click
/// handling depend on.
/// </summary>
public class CityMapSprite : MapBuilding, IHoverable
{
    private enum GuideMode
    {
        None = 0,
        BuildQuarter = 1,
        ContractExecution = 2,
        UseQuarter = 3
    }

    private const float DEFAULT_HIGHLIGHT_DURATION = 3f;
    [UnityEngine.SerializeField]
    private UnityEngine.Transform m_shieldPosition;
    [UnityEngine.SerializeField]
    private UnityEngine.Transform m_guidePosition;
    private CityItem m_cityItem;
    public CityScreenLogic m_cityScreenLogic;
    [UnityEngine.SerializeField]
    private tk2dBaseSprite m_bottomSprite;
    [UnityEngine.SerializeField]
    private tk2dBaseSprite m_topSprite;
    [UnityEngine.SerializeField]
    private UILabel m_cityLabel;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_CityLabelObject;
    private MapShield m_CityShield;
    private BaseGuide m_GuideObject;
    private CityLogic m_CityLogic;
    private Contract m_CurrentContract;
    private int m_GuideContractItemId;
    /// <summary>
    /// The sprites that OnHover tints; filled at the end of Initialize with the top and bottom
    /// sprites when they are tk2dSprite.
    /// </summary>
    private System.Collections.Generic.List<tk2dSprite> m_HoverSprites;

    public CityItem ItemData { get; private set; }

    public CityProfile Profile { get; private set; }

    public CityMapSprite()
    {
        this.m_HoverSprites = new System.Collections.Generic.List<tk2dSprite>();
        return;
    }

    /// <summary>
    /// Hover is forced off while route selection is active or the city is unavailable. Only the RGB
    /// channels change; each sprite keeps its own alpha, so faded sprites stay faded when tinted.
    /// </summary>
    public void OnHover(bool hover)
    {
        if (RouteManager.Instance.SelectionModeActive || !this.m_CityLogic.IsAvailable)
        {
            hover = false;
        }
        UnityEngine.Color hoverColor = GameManager.Instance.m_MapCamera.m_HoverColor;
        foreach (tk2dSprite sprite in this.m_HoverSprites)
        {
            float alpha = sprite.color.a;
            UnityEngine.Color color = hover ? hoverColor : UnityEngine.Color.white;
            color.a = alpha;
            sprite.color = color;
        }
        return;
    }

    private void OnCityQuarterStateChanged(CityScreenLogic arg1, BaseQuarterLogic arg2, QuarterState arg3, QuarterState arg4)
    {
        this.RefreshCityShield();
        return;
    }

    /// <summary>
    /// Sprite names come from the resolved image id padded to six digits; for example, 42 gives
    /// 000042_bottom and 000042_top. Outside play mode only the sprites, label and hover list are
    /// set up. In play mode a missing CityLogic logs an error and returns early, with no routes, no
    /// shield and no hover sprites.
    /// </summary>
    public void Initialize(CityProfile profile)
    {
        this.Profile = profile;
        int imageId = ImageManager.Instance.ResolveId(this.Profile.m_ItemId);
        this.m_bottomSprite.SetSprite(imageId.ToString("D6") + "_bottom");
        this.m_topSprite.SetSprite(imageId.ToString("D6") + "_top");
        if (this.m_cityLabel != null)
        {
            CityItem cityItem = PrefabData<ItemManager>.Instance.GetItem(this.Profile.m_ItemId) as CityItem;
            if (cityItem != null)
            {
                this.m_cityLabel.text = LocMan.GetStr(cityItem.m_itemNameKey);
            }
        }
        if (UnityEngine.Application.isPlaying)
        {
            this.m_CityLogic = base.GetComponent<CityLogic>();
            if (this.m_CityLogic == null)
            {
                UnityEngine.Debug.LogError("Cannot get component CityLogic");
                return;
            }
            this.m_cityScreenLogic = this.m_CityLogic.CityScreenLogic;
            if (this.m_cityScreenLogic != null)
            {
                this.m_cityScreenLogic.OnCompletedContractsChanged += new System.Action(this.RefreshCityShield);
                this.m_cityScreenLogic.OnCityQuarterStateChanged += new System.Action<CityScreenLogic, BaseQuarterLogic, QuarterState, QuarterState>(this.OnCityQuarterStateChanged);
            }
            // Routes listed on the city item are attached only when the route container knows
            // their ids; unknown ids are skipped.
            this.ItemData = PrefabData<ItemManager>.Instance.GetItem(this.Profile.m_ItemId) as CityItem;
            if (this.ItemData != null)
            {
                foreach (int routeId in this.ItemData.m_routes)
                {
                    RouteView route = GameManager.Instance.m_routeContainer.GetRoute(routeId);
                    if (route != null)
                    {
                        this.AddRoute(route);
                    }
                }
            }
            this.CreateCityShield();
            this.m_GuideObject = base.GetComponent<BaseGuide>();
            if (this.m_topSprite != null)
            {
                UnityEngine.Vector3 topPosition = this.m_topSprite.transform.localPosition;
                // The top sprite and the label are moved to the GameGrid.CityTopLayer depth; x and
                // y are kept.
                topPosition.z = GameGrid.CityTopLayer;
                this.m_topSprite.transform.localPosition = topPosition;
            }
            if (this.m_CityLabelObject != null)
            {
                UnityEngine.Vector3 labelPosition = this.m_CityLabelObject.transform.localPosition;
                labelPosition.z = GameGrid.CityTopLayer;
                this.m_CityLabelObject.transform.localPosition = labelPosition;
            }
        }
        if ((this.m_topSprite != null) && (this.m_topSprite is tk2dSprite))
        {
            this.m_HoverSprites.Add(this.m_topSprite as tk2dSprite);
        }
        if ((this.m_bottomSprite != null) && (this.m_bottomSprite is tk2dSprite))
        {
            this.m_HoverSprites.Add(this.m_bottomSprite as tk2dSprite);
        }
        return;
    }

    /// <summary>
    /// Nothing is created when the prefab cannot be loaded or has no MapShield. The shield starts
    /// hidden at m_shieldPosition, or at this object, with z set to 1. Inventory changes then
    /// refresh it, and the coroutine runs the first full refresh.
    /// </summary>
    private void CreateCityShield()
    {
        UnityEngine.GameObject prefab = DynamicContentProvider.Load("Prefabs/MapShield") as UnityEngine.GameObject;
        if (prefab != null)
        {
            this.m_CityShield = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(prefab).GetComponent<MapShield>();
            if (this.m_CityShield != null)
            {
                this.m_CityShield.transform.parent = (this.m_shieldPosition != null) ? this.m_shieldPosition : base.transform;
                UnityEngine.Vector3 position = (this.m_shieldPosition != null) ? this.m_shieldPosition.position : base.transform.position;
                position.z = 1f;
                this.m_CityShield.transform.position = position;
                this.m_CityShield.OnShieldClick += new System.Action<MapShield>(this.OnMapShieldClicked);
                this.m_CityShield.State = ShieldState.Hiden;
                InventoryManager.Instance.OnItemAdd += new System.Action<InventorySlot, int>(this.RefreshCityShieldOnInventoryChange);
                InventoryManager.Instance.OnItemRemove += new System.Action<InventorySlot, int>(this.RefreshCityShieldOnInventoryChange);
                this.StartCoroutine(this.LateRefreshCityShield());
            }
        }
        return;
    }

    /// <summary>
    /// Waits frame by frame until GameManager is initialized before the first refresh and before
    /// subscribing to tax and availability events.
    /// </summary>
    private System.Collections.IEnumerator LateRefreshCityShield()
    {
        while (!GameManager.Instance.IsInitialized)
        {
            yield return null;
        }
        this.RefreshCityShield();
        if (this.m_cityScreenLogic != null)
        {
            this.m_cityScreenLogic.AdministartionQuarter.OnTaxStateChange += new System.Action(this.RefreshCityShield);
            this.m_cityScreenLogic.CityLogic.OnBecomeAvailable += new System.Action(this.RefreshCityShield);
        }
    }

    private void RefreshCityShieldOnInventoryChange(InventorySlot slot, int amount)
    {
        this.RefreshCityShield();
        return;
    }

    /// <summary>
    /// Picks one state by priority. The shield is hidden when there is no city screen logic or the
    /// city is unavailable. Otherwise collectable tax comes first, then completed contracts, then
    /// quarters under construction, and else the shield is hidden.
    /// </summary>
    private void RefreshCityShield()
    {
        int textureId;
        ShieldState state;
        if (this.m_cityScreenLogic == null)
        {
            textureId = 0;
            state = ShieldState.Hiden;
        }
        else if (!this.m_cityScreenLogic.CityLogic.IsAvailable)
        {
            textureId = 0;
            state = ShieldState.Hiden;
        }
        else if (this.m_cityScreenLogic.AdministartionQuarter.CanTaxPull())
        {
            textureId = 900009;
            state = ShieldState.NeedClick;
        }
        else if (this.m_cityScreenLogic.m_completedContracts.Count > 0)
        {
            // Only the last completed contract decides the shield, and it is kept for the next
            // click. Its first reward item sets the icon, and the overload state is chosen if any
            // reward item could overflow the inventory. A money-only reward shows the same click
            // state as tax.
            this.m_CurrentContract = System.Linq.Enumerable.LastOrDefault<Contract>(this.m_cityScreenLogic.m_completedContracts);
            Drameren.Pay reward = this.m_CurrentContract.GetFixedReward();
            if (reward.m_Items != null && System.Linq.Enumerable.Any<ItemPrice>(reward.m_Items))
            {
                ItemPrice firstItem = System.Linq.Enumerable.FirstOrDefault<ItemPrice>(reward.m_Items);
                bool overload = System.Linq.Enumerable.Any<ItemPrice>(reward.m_Items, (ItemPrice item) => InventoryManager.PossibleInventoryOverload(item.m_ItemId));
                textureId = firstItem.m_ItemId;
                state = overload ? ShieldState.ResourceOverload : ShieldState.Resource;
            }
            else if (reward.m_GameMoney > 0)
            {
                textureId = 900009;
                state = ShieldState.NeedClick;
            }
            else
            {
                textureId = 0;
                state = ShieldState.Hiden;
            }
        }
        else if (this.m_cityScreenLogic.HasBuildingQuarters())
        {
            textureId = 0;
            state = ShieldState.Building;
        }
        else
        {
            textureId = 0;
            state = ShieldState.Hiden;
        }
        this.m_CityShield.ResourceTextureId = textureId;
        this.m_CityShield.State = state;
        return;
    }

    /// <summary>
    /// Opens the city screen only at the default location, for an available city, and outside route
    /// selection mode; in all other cases it does nothing.
    /// </summary>
    private void OnClick()
    {
        if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
        {
            if (this.m_cityScreenLogic != null)
            {
                if ((bool)this.m_cityScreenLogic.CityLogic.IsAvailable)
                {
                    if ((bool)RouteManager.Instance.SelectionModeActive)
                    {
                        return;
                    }
                    GameManager.Instance.ShowCityScreen(this);
                }
            }
        }
        return;
    }

    /// <summary>
    /// Follows the same priority order as the shield. A building shield acts like a click on the
    /// city; after that come tax collection and then the stored contract. When none of these
    /// applies, it falls back to OnClick.
    /// </summary>
    private void OnMapShieldClicked(MapShield shield)
    {
        if (this.m_CityShield.State == ShieldState.Building)
        {
            this.OnClick();
            return;
        }
        if (this.m_cityScreenLogic == null)
        {
            return;
        }
        AdministrationQuarterLogic administration = this.m_cityScreenLogic.AdministartionQuarter;
        if (administration.CanTaxPull())
        {
            // The drop is built and emitted at the shield position before TaxPull is called.
            DropManager.Instance.EmitDrop((this.m_shieldPosition != null) ? this.m_shieldPosition.position : base.transform.position, administration.BuildTaxDrop());
            administration.TaxPull();
            SoundManager.Instance.PlaySound("sfx_023");
            return;
        }
        if (this.m_CurrentContract == null)
        {
            // When no contract was stored by a refresh, the last completed contract is taken.
            this.m_CurrentContract = System.Linq.Enumerable.Last<Contract>(this.m_cityScreenLogic.m_completedContracts);
        }
        if (this.m_CurrentContract != null)
        {
            this.m_CurrentContract.Complete();
            // Completes the contract and drops its reward at the shield position, selling any
            // excess.
            ContractRewardUtility.CollectContractReward(this.m_CurrentContract, (this.m_shieldPosition != null) ? this.m_shieldPosition.position : base.transform.position, ContractRewardCollectionDropMode.EmitDrop, ContractRewardCollectionExcessMode.SellExcess);
            return;
        }
        this.OnClick();
        return;
    }

    private void CloseCompletedContract(Contract contract)
    {
        return;
    }

    public void ShowGuideBuildQuarter(int quarterItemId)
    {
        this.ShowGuide(5f);
        return;
    }

    /// <summary>
    /// Returns null when this object has no BaseGuide; otherwise it shows the guide for the given
    /// number of seconds and returns it.
    /// </summary>
    public BaseGuide ShowGuide(float time)
    {
        BaseGuide guide = null;
        if (this.m_GuideObject != null)
        {
            this.m_GuideObject.ShowGuide(time);
            guide = this.m_GuideObject;
        }
        return guide;
    }

    public void ShowGuideUseQuarter(int quarterItemId)
    {
        this.ShowGuide(5f);
    }

    public void ShowGuideContractExecution(int contractItemId)
    {
        this.ShowGuide(5f);
    }
}

/// <summary>
/// Builds the same two-layer marker as CityMapSprite.Initialize from a serialized id and label key,
/// without logic, events or a shield; it also runs in edit mode.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public class CityMapSpriteDummy : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private tk2dBaseSprite m_bottomSprite;
    [UnityEngine.SerializeField]
    private tk2dBaseSprite m_topSprite;
    [UnityEngine.SerializeField]
    private UILabel m_cityLabel;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_CityLabelObject;
    [UnityEngine.SerializeField]
    private int m_CityId;
    [UnityEngine.SerializeField]
    private string m_LabelTextKey;

    public CityMapSpriteDummy()
    {
    }

    private void Start()
    {
        int imageId = ImageManager.Instance.ResolveId(this.m_CityId);
        this.m_bottomSprite.SetSprite(imageId.ToString("D6") + "_bottom");
        this.m_topSprite.SetSprite(imageId.ToString("D6") + "_top");
        // A null or empty key hides the label object instead of showing empty text.
        if (!string.IsNullOrEmpty(this.m_LabelTextKey))
        {
            this.m_cityLabel.text = LocMan.GetStr(this.m_LabelTextKey);
            this.m_CityLabelObject.SetActive(true);
        }
        else
        {
            this.m_CityLabelObject.SetActive(false);
        }
        return;
    }
}
