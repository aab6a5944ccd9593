/*
 * Draws the floating shield marker for a map object, with a State property that picks which child
 * sprites are shown. Setup is split: Awake caches the transform and base scale, and Initialize
 * then runs once, from either the Started event or Update polling. Initialize hooks camera zoom
 * events, registers with GUIManager and fills the hover sprite list. Final scale is the product of
 * the base scale, the animated popup factor and the active camera's zoom. It is recomputed on
 * zoom, on camera mode change and on each popup tween step. Glow button clicks are forwarded
 * through OnShieldClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Implements IHoverable through OnHover, which tints the sprites collected in Initialize.
/// </summary>
public class MapShield : MonoBehaviour, IHoverable
{
    [SerializeField] 
    private tk2dBaseSprite m_BackgroundNormal;
    [SerializeField]
    private tk2dBaseSprite m_Icon;
    [SerializeField]
    private GameObject m_CogWheel;
    [SerializeField]
    private tk2dBaseSprite m_IdleIcon;
    [SerializeField]
    private tk2dBaseSprite m_AdminIcon;
    [SerializeField]
    private tk2dBaseSprite m_CrossLine;

    [SerializeField] private UIBaseButton m_GlowIconContainer;
    [SerializeField]
    private tk2dBaseSprite m_GlowIcon;

    /// <summary>
    /// Raised by OnClick, which the glow button triggers; MapQuarterView subscribes to open its
    /// windows.
    /// </summary>
    public event Action<MapShield> OnShieldClick;

    private int m_ResourceTextureId = 0;

    /// <summary>
    /// Crate items are replaced by one of two fixed texture ids. The setter stores 3066 when every
    /// crate item has the administrator type or the administrator inventory category, and 900022
    /// otherwise. Any other id, including one with no item, is stored as given. A value equal to
    /// the stored one is ignored.
    /// </summary>
    public int ResourceTextureId
    {
        get { return m_ResourceTextureId; }
        set
        {
            if (m_ResourceTextureId != value)
            {
                var item = PrefabData<ItemManager>.Instance.GetItem(value);
                if (item != null && item is CrateItem)
                {
                    var crate = (item as CrateItem);
                    if (crate.AllItemsMatchPredicate(bi => 
                            bi.Type == BaseItem.ItemType.Administrator || bi.m_InventoryCategory == ItemInventoryCategory.Administrator))
                    {
                        m_ResourceTextureId = 3066;
                    }
                    else
                    {
                        m_ResourceTextureId = 900022;
                    }
                }
                else
                {
                    m_ResourceTextureId = value;
                }
            }
        }
    }

    /// <summary>
    /// Selects the gold variant of the white and red backgrounds in UpdateState.
    /// </summary>
    public bool IsGold { get; set; }
    
    /// <summary>
    /// Clip that SetVisibleGlow plays and stops together with the glow button.
    /// </summary>
    private string ANIMATION_NAME = "ShieldRays";
    private float POPUP_ANIIMATION_DURATION = 0.5f;
    /// <summary>
    /// Popup multiplier that PlayPopupAnimation tweens from 0 to 1. NonSerialized keeps Unity from
    /// saving it with the object.
    /// </summary>
    [NonSerialized]
    public float m_ScaleFactor = 1f;
    /// <summary>
    /// The offset that the last pixel snap added. It is kept so the next snap can start again from
    /// the unsnapped position.
    /// </summary>
    private Vector3 m_pixelPerfectCorrection = Vector3.zero;

    GameManager m_GameManager;

    /// <summary>
    /// Gives the rays clip a random normalized time between 0 and 0.8 and a speed between 0.9 and
    /// 1.1, then stops it until glow is turned on.
    /// </summary>
    private void Awake()
    {
        m_transform = transform;
        m_baseScaleFactor = RunOptions.Container.ShieldScale.GetValue();
        
        m_GameManager = GameManager.Instance;
        GetComponent<Animation>()[ANIMATION_NAME].normalizedTime = UnityEngine.Random.Range(0f, 0.8f);
        GetComponent<Animation>()[ANIMATION_NAME].speed = UnityEngine.Random.Range(0.9f, 1.1f);
        GetComponent<Animation>().Stop(ANIMATION_NAME);

        GameManager.Instance.Started += OnGameStarted;
    }

    /// <summary>
    /// Polls IsInitialized every frame alongside the Started event; m_Initialized keeps Initialize
    /// to a single run.
    /// </summary>
    void Update()
    {
        if (GameManager.Instance.IsInitialized && !m_Initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Unsubscribes before initializing, so this handler runs at most once.
    /// </summary>
    void OnGameStarted()
    {
        GameManager.Instance.Started -= OnGameStarted;
        if (!m_Initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Zoom handlers go on both the map and city cameras because UpdateScale reads whichever camera
    /// is active. m_Initialized is set last, after the list, state and scale are in place.
    /// </summary>
    private void Initialize()
    {
        m_GameManager.m_MapCamera.ZoomChange += OnZoomChanged;
        m_GameManager.m_CityCamera.ZoomChange += OnZoomChanged;
        m_GameManager.OnMainCameraModeChange += HandleOnMainCameraModeChange;
        m_transform.localPosition = Vector3.zero;

        if (m_GlowIconContainer != null)
        {
            m_GlowIconContainer.OnButtonClick += _ => OnClick();
        }
        
        GUIManager.Instance.RegisterMapShield(this);

        //setup sprites for hovering
        m_HoverSprites.Add(m_BackgroundNormal);
        m_HoverSprites.Add(m_Icon);
        m_HoverSprites.Add(m_IdleIcon);
        m_HoverSprites.Add(m_AdminIcon);
        m_HoverSprites.Add(m_CrossLine);
        m_HoverSprites.Add(m_GlowIcon);

        // Applies the stored state and scale now that the camera references are reachable.
        UpdateState();
        UpdateScale();
        
        m_Initialized = true;
    }

    /// <summary>
    /// Reuses the zoom handler. The 1 passed in is not read, because UpdateScale takes zoom from
    /// the camera for the new mode.
    /// </summary>
    private void HandleOnMainCameraModeChange(MainCameraMode obj)
    {
        OnZoomChanged(1f);
    }

    /// <summary>
    /// Removes only the camera subscriptions, checking each manager and camera reference first.
    /// </summary>
    private void OnDestroy()
    {
        if (m_GameManager)
        {
            m_GameManager.OnMainCameraModeChange -= HandleOnMainCameraModeChange;
            if (m_GameManager.m_MapCamera)
            {
                m_GameManager.m_MapCamera.ZoomChange -= OnZoomChanged;
            }

            if (m_GameManager.m_CityCamera)
            {
                m_GameManager.m_CityCamera.ZoomChange -= OnZoomChanged;
            }
        }
    }

    /// <summary>
    /// The snap coroutine starts only while the object is active in the hierarchy, because Unity
    /// cannot run coroutines on inactive objects. The scale update still happens either way.
    /// </summary>
    private void OnZoomChanged(float zoom)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LatePixelPerfectCorrection());
        }

        UpdateScale();
    }

    /// <summary>
    /// Waits until the end of the current frame before snapping to the active camera's pixel grid.
    /// For example, with a stored correction of 0.3 on x and a position of 10.3, the unsnapped
    /// position is 10. If the camera snaps that to 10.5, the new correction becomes 0.5.
    /// Corrections therefore never accumulate across zoom changes.
    /// </summary>
    IEnumerator LatePixelPerfectCorrection()
    {
        yield return new WaitForEndOfFrame();
        Vector3 defaultPos = m_transform.position - m_pixelPerfectCorrection;
        Vector3 newPos;
        if (m_GameManager.MainCameraMode == MainCameraMode.City)
        {
            newPos = m_GameManager.m_CityCamera.GetClosestPixelPerfectPosition(defaultPos);    
        } else
        {
            newPos = m_GameManager.m_MapCamera.GetClosestPixelPerfectPosition(defaultPos);                
        }
        m_pixelPerfectCorrection = newPos - defaultPos;
        m_transform.position = newPos;
    }

    /// <summary>
    /// Background choice for SetBackgroundTexture: None hides the background, Red and White pick
    /// the matching sprite.
    /// </summary>
    enum ShieldType
    {
        None,
        White,
        Red
    }

    /// <summary>
    /// The popup plays when the state leaves Hiden or Destroy, or when it enters Destroy. For
    /// example, Hiden to Idle pops up, while Idle to NeedClick does not. UpdateState runs on every
    /// assignment, even when the value is unchanged, so reassigning a state reapplies its visuals.
    /// </summary>
    public ShieldState State
    {
        get { return m_state; }
        set
        {
            if (m_state != value)
            {
                var oldState = m_state;
                m_state = value;

                if ((oldState == ShieldState.Hiden || oldState == ShieldState.Destroy))
                {
                    PlayPopupAnimation();
                }
                if (m_state == ShieldState.Destroy)
                {
                    PlayPopupAnimation();
                }
            }

            UpdateState();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// A negative id hides the icon. Other ids are zero-padded to six digits with a "_64" suffix,
    /// so 42 becomes "000042_64".
    /// </summary>
    public void SetIconTexture(int textureId)
    {
        if (m_Icon != null)
        {
            if (textureId < 0)
            {
                m_Icon.gameObject.SetActive(false);
            }
            else
            {
                m_Icon.gameObject.SetActive(true);
                m_Icon.SetSprite(textureId.ToString("D6") + "_64");
            }
        }
    }

    /// <summary>
    /// Uses the "_128" suffix of the same naming, and unlike SetIconTexture has no hide path for
    /// negative ids.
    /// </summary>
    public void SetGlowIconTexture(int textureId)
    {
        if (m_GlowIcon != null)
        {
            m_GlowIcon.SetSprite(textureId.ToString("D6") + "_128");
        }
    }

    /// <summary>
    /// isGold switches to the "_gold" sprite of the chosen colour; None only deactivates the
    /// background.
    /// </summary>
    private void SetBackgroundTexture(ShieldType type, bool isGold = false)
    {
        if (m_BackgroundNormal != null)
        {
            if (type == ShieldType.None)
            {
                m_BackgroundNormal.gameObject.SetActive(false);
            }
            else if (type == ShieldType.Red)
            {
                m_BackgroundNormal.gameObject.SetActive(true);
                m_BackgroundNormal.SetSprite(isGold ? "shield_red_gold" : "shield_red");
            }
            else
            {
                m_BackgroundNormal.gameObject.SetActive(true);
                m_BackgroundNormal.SetSprite(isGold ? "shield_white_gold" : "shield_white");
            }
        }
    }

    public void SetVisibleCrossLine(bool visible)
    {
        if (m_CrossLine != null)
        {
            m_CrossLine.gameObject.SetActive(visible);
        }
    }

    public void SetVisibleIdleIcon(bool visible)
    {
        if (m_IdleIcon != null)
        {
            m_IdleIcon.gameObject.SetActive(visible);
        }
    }

    public void SetVisibleCogWheels(bool visible)
    {
        if (m_CogWheel != null)
        {
            m_CogWheel.gameObject.SetActive(visible);
        }
    }

    private void SetVisibleAdminIcon(bool visible)
    {
        if (m_AdminIcon != null)
        {
            m_AdminIcon.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// The glow button and the rays clip toggle together. Stop without a name stops every clip on
    /// the Animation component.
    /// </summary>
    public void SetVisibleGlow(bool visible)
    {
        if (m_GlowIconContainer != null)
        {
            m_GlowIconContainer.gameObject.SetActive(visible);
        }
        
        if (GetComponent<Animation>() != null)
        {
            if (visible)
            {
                GetComponent<Animation>().Play(ANIMATION_NAME);
            }
            else
            {
                GetComponent<Animation>().Stop();
            }
        }
    }

    /// <summary>
    /// While the flag is set, UpdateState deactivates the object whatever the state. Calling with
    /// false restores the current state.
    /// </summary>
    public void ForceHide(bool hide)
    {
        m_ForceHide = hide;
        UpdateState();
    }

    private bool m_ForceHide = false;

    /// <summary>
    /// Each case sets every child explicitly, so nothing from the previous state is left showing.
    /// Working, and any state without a case such as Hiden, deactivates the object. Only NeedClick
    /// refreshes the glow icon and hides the background.
    /// </summary>
    private void UpdateState()
    {
        if (m_ForceHide)
        {
            gameObject.SetActive(false);
            return;
        }

        switch (m_state)
        {
            case ShieldState.Destroy:
                Show();
                SetIconTexture(900014);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.Building:
                Show();
                SetIconTexture(-1);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(true);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.BuildingZone:
                Show();
                SetIconTexture(900007);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.UnbuildedMine:
                Show();
                SetIconTexture(900007);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.UnbuildedMapObject:
                Show();
                SetIconTexture(ResourceTextureId);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.Working:
                Hide();
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.Idle:
                Show();
                SetIconTexture(ResourceTextureId);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(true);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.NeedRoad:
                Show();
                SetIconTexture(900008);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.Blocked:
                Show();
                SetIconTexture(ResourceTextureId);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(true);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.Full:
                Show();
                SetIconTexture(ResourceTextureId);
                SetBackgroundTexture(ShieldType.Red, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                SetVisibleAdminIcon(false);
                break;
            case ShieldState.Administrator:
                Show();
                SetIconTexture(-1);
                SetBackgroundTexture(ShieldType.White, IsGold);
                SetVisibleAdminIcon(true);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(false);
                break;
            case ShieldState.NeedClick:
                Show();
                SetIconTexture(-1);
                SetGlowIconTexture(ResourceTextureId);
                SetBackgroundTexture(ShieldType.None, IsGold);
                SetVisibleCogWheels(false);
                SetVisibleIdleIcon(false);
                SetVisibleCrossLine(false);
                SetVisibleGlow(true);
                SetVisibleAdminIcon(false);
                break;
            default:
                Hide();
                break;
        }
    }

    private void OnClick()
    {
        if (OnShieldClick != null)
        {
            OnShieldClick(this);
        }
    }

    /// <summary>
    /// Tints each sprite with the map camera's hover colour, or back to white, while keeping its
    /// current alpha; null entries are skipped.
    /// </summary>
    public void OnHover(bool hover)
    {
        Color c = GameManager.Instance.m_MapCamera.m_HoverColor;
  
        foreach (var s in m_HoverSprites)
        {
            if (s == null) continue;
            float oldA = s.color.a;
            Color col = hover ? c : Color.white;
            col.a = oldA;
            s.color = col;
        }
    }

    /// <summary>
    /// Resets the factor to 0 and tweens it to 1 over POPUP_ANIIMATION_DURATION with InBounce
    /// easing. UpdateScale runs on each step and once more at the end.
    /// </summary>
    public void PlayPopupAnimation()
    {
        DOTween.Kill(this);
        m_ScaleFactor = 0f;
        DOTween.To(delegate () { return m_ScaleFactor; }, delegate (float x) { m_ScaleFactor = x; }, 1f, POPUP_ANIIMATION_DURATION).SetEase(Ease.InBounce).OnUpdate(UpdateScale).OnComplete(UpdateScale);
    }

    /// <summary>
    /// The this == null check uses Unity's comparison for destroyed objects, which stops tween
    /// callbacks from touching a destroyed shield. For example, base 1.2 times popup 0.5 times zoom
    /// 2 gives 1.2 on x and y, while z stays 1. Without a game manager the zoom is 1.
    /// </summary>
    private void UpdateScale()
    {
        if (this == null)
        {
            return;
        }
        
        float zoom;
        if (m_GameManager)
        {
            if (m_GameManager.MainCameraMode == MainCameraMode.City)
            {
                zoom = m_GameManager.m_CityCamera.Zoom;
            }
            else
            {
                zoom  = m_GameManager.m_MapCamera.Zoom;
            }
        } else
        {
            zoom = 1f;
        }
        
        float result = m_baseScaleFactor * m_ScaleFactor * zoom;
        
        m_transform.localScale = new Vector3(result, result, 1f);
    }
    
    /// <summary>
    /// Filled in Initialize from the serialized sprite fields; any field left unassigned adds a
    /// null entry, which OnHover skips.
    /// </summary>
    private List<tk2dBaseSprite> m_HoverSprites = new List<tk2dBaseSprite>();
    
    /// <summary>
    /// Starts as Hiden, so the first visible state that gets assigned plays the popup.
    /// </summary>
    private ShieldState m_state = ShieldState.Hiden;
    private Transform m_transform;
    private float m_baseScaleFactor = 1f;
    
    private bool m_Initialized = false;
}
