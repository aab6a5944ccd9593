/*
 * Shows one empty building zone on the city map. Setup places it from the zone's position, picks a
 * ground, water or air texture, and subscribes to the zone's state changes and to the city
 * screen's selection mode. A separately instantiated map shield marks the zone. The view stays
 * active only while the zone waits for a build or needs a higher level, and the shield is hidden
 * in selection mode. A shield click either opens the level window or raises OnSelect, and Disable
 * undoes what Setup subscribed.
 */
using System;
using Drameren;
using UnityEngine;

public class BuildingZoneView : MonoBehaviour, IHoverable
{
	/// <summary>
	/// Raised from OnClick for a zone that is not level-locked, and only outside selection mode;
	/// listeners receive this view.
	/// </summary>
	public event Action<BuildingZoneView> OnSelect;

    public BuildingZoneLogic BuildingZone { get; private set; }

    [SerializeField]
    private GameObject m_shieldPosition;

    public Transform ShieldPosition
    {
        get { return m_shieldPosition.transform; }
    }

    [NonSerialized]
    private MapShield m_Shield;

    [SerializeField]
    private UITexturePlus m_Texture;

    private BaseGuide m_GuideObject;

    private void Awake()
    {
        CreateShield();
		m_GuideObject = GetComponent<BaseGuide>();
    }

    private void OnEnable()
    {
        // OnDisable hides the shield, so re-enabling a zone in WaitForBuild brings it back.
        // OnStateChanged stores m_zoneState before calling SetActive, so this check sees the new
        // state.
        if (m_Shield != null && m_zoneState == BuildingZoneState.WaitForBuild)
        {
            m_Shield.State = ShieldState.BuildingZone;
        }
    }

    private void OnDisable()
    {
        if (m_Shield != null)
        {
            m_Shield.State = ShieldState.Hiden;
        }
    }

    public BaseGuide ShowGuide(float time)
    {
        if (m_GuideObject != null)
        {
            m_GuideObject.ShowGuide(time);
        }

        return m_GuideObject;
    }

    public void Setup(BuildingZoneLogic buildingZone)
    {
        BuildingZone = buildingZone;
        transform.localPosition = new Vector3(BuildingZone.m_position.x, BuildingZone.m_position.y);

        ChangeSprite();

        // Subscriptions are made only in play mode; outside it Setup just positions the view and
        // sets its texture.
        if (Application.isPlaying)
        {
            // Подписываемся на события зоны строительства
            BuildingZone.OnStateChanged += OnStateChanged;
            CityScreenManager.Instance.OnSelectionModeChanged += OnSelectionModeChanged;

            // Передернем, что бы вызвать обновление состояния. 
            OnStateChanged(BuildingZone, BuildingZone.State);
            // The position set above has no depth; UpdatePosition adds z from the height.
            UpdatePosition();
        }
    }

    private void OnSelectionModeChanged(bool obj)
    {
        RefreshShield();
    }

    private void ChangeSprite()
    {
        int id = ImageManager.Instance.ResolveId(BuildingZone.m_item.m_itemId);
        string name = string.Format("{0:D6}_512", id);
        // The zone type alone chooses the texture: Avia and Water have their own, and every other
        // type falls back to the ground texture.
        switch (BuildingZone.m_item.m_zoneType)
        {
            case BuildingZoneItem.BuildingZoneType.Avia:
                name = "building_zone_avialv1";
                break;

            case BuildingZoneItem.BuildingZoneType.Water:
                name = "building_zone_waterlv1";
                break;

            default:
                name = "building_zone_groundlv1";
                break;
        }
        
        if (m_Texture != null)
        {
            // For a Water zone this gives Textures/Quarters/<current
            // platform>/building_zone_waterlv1.
            m_Texture.TextureName = "Textures/Quarters/" + tk2dSystem.CurrentPlatform + "/" + name;
        }
    }

    public void Disable()
    {
        if (BuildingZone != null)
            BuildingZone.OnStateChanged -= OnStateChanged;
        // The manager is tested before use, so Disable still runs when the manager instance is
        // missing.
        if (CityScreenManager.Instance)
            CityScreenManager.Instance.OnSelectionModeChanged -= OnSelectionModeChanged;

        if (m_Texture != null)
        {
            m_Texture.TextureName = null;
        }
    }

    private void OnDestroy()
    {
        if (m_Shield != null)
        {
            // The shield comes from Instantiate rather than being built into this object, so it is
            // destroyed explicitly together with the view.
            Drameren.Tools.Destroy(m_Shield.gameObject);
        }
    }

	public BuildingZoneState m_zoneState;
    private void OnStateChanged(BuildingZoneLogic arg1, BuildingZoneState state)
    {
		// Stored before SetActive, so OnEnable, which SetActive(true) may trigger, and
		// RefreshShield both read the new state.
		m_zoneState = state;
        if ((state == BuildingZoneState.WaitForBuild) || (state == BuildingZoneState.LevelRequiered))
        {
            gameObject.SetActive(true);
            // Runs after SetActive, so the selection-mode rule overrides whatever OnEnable set.
            // LevelRequiered zones stay visible but keep their shield hidden.
            RefreshShield();
        }
        else
        {
            // Deactivation triggers OnDisable, which hides the shield.
            gameObject.SetActive(false);
        }
    }

    void RefreshShield()
    {
        if (m_Shield == null)
        {
            return;
        }

        if (CityScreenManager.Instance.SelectionModeActive)
        {
            m_Shield.State = ShieldState.Hiden;
        }
        else
        {
            if (m_zoneState == BuildingZoneState.WaitForBuild)
            {
                m_Shield.State = ShieldState.BuildingZone;
            }
            else if (m_zoneState == BuildingZoneState.LevelRequiered)
            {
                m_Shield.State = ShieldState.Hiden;
            }
        }
    }

    private void CreateShield()
    {
        var prefab = DynamicContentProvider.Load("Prefabs/MapShield") as GameObject;
        if (prefab != null)
        {
            var instance = Instantiate(prefab) as GameObject;

            m_Shield = instance.GetComponent<MapShield>();
            if (m_Shield != null)
            {
                // localScale is set before reparenting and the parent setter keeps world scale, so
                // the shield ends up at world scale one whatever the anchor's scale.
                m_Shield.transform.localScale = Vector3.one;
                m_Shield.transform.parent = m_shieldPosition.transform;

                // Building zones show no resource icon on their shield.
                m_Shield.ResourceTextureId = 0;
                m_Shield.OnShieldClick += OnShieldClick;
            }
        }
    }

    

    public void OnHover(bool hover)
    {
        var normalColor = GameManager.Instance.m_MapCamera.m_HoverColor;
        // Only the RGB follows the hover state; the current alpha is carried over, so a
        // half-transparent zone stays half-transparent.
        var alphaColor = m_Texture.m_TextureColor.a;
        var color = hover ? normalColor : Color.white;
        color.a = alphaColor;
        m_Texture.m_TextureColor = color;
    }

    private void OnShieldClick(MapShield obj)
    {
        OnClick();
    }

    private void OnClick()
    {
            // Clicks are ignored while selection mode is active.
            if (!CityScreenManager.Instance.SelectionModeActive) {
                if (BuildingZone.State == BuildingZoneState.LevelRequiered) {
                    var ctx = new UIBuildingZoneLevelWindow.Context();
                    ctx.m_requiredAdministrationLevel =  BuildingZone.m_item.m_itemLevel;
                    ctx.m_Administration = BuildingZone.CityScreenLogic.AdministartionQuarter;
                    WindowsManager.Instance.OpenWindow("UIBuildingZoneLevelWindow", ctx, true, false);
                } else {
                    if (OnSelect != null)
                        OnSelect(this);
                }
            }
    }

    public void UpdatePosition()
    {
        transform.localPosition = new Vector3(BuildingZone.m_position.x, BuildingZone.m_position.y);

        var pos = transform.localPosition;
        // Depth follows height: y = 1536 gives z = 0 and y = 536 gives z = -10, so views placed
        // lower get a more negative z.
        pos.z = -(1536f - pos.y) * 0.01f;
        transform.localPosition = pos;
    }
}
