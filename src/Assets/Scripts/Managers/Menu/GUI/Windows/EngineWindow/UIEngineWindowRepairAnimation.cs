/*
 * Plays a repair effect in two steps. CacheAnimationInfo records the texture and world position of
 * each repair selector widget whose selected count is above zero. PlayAnimation then spawns one
 * resource prefab per recorded entry at that spot under this transform and replays the tweens on
 * TweenObjects. The cache is cleared after spawning, so each snapshot plays only once, and a
 * second PlayAnimation without new caching only replays the tweens.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIEngineWindowRepairAnimation : MonoBehaviour
{
    #region Public properties

    public float Acceleration
    {
        get { return m_Acceleration; }
    }

    public float AngularSpeedBase
    {
        get { return m_AngularSpeedBase; }
    }

    public float AngularSpeedStep
    {
        get { return m_AngularSpeedStep; }
    }

    public float Speed
    {
        get { return m_Speed; }
    }

    public string ResourceItemPrefabPath
    {
        get { return m_ResourceItemPrefabPath; }
    }

    public GameObject[] TweenObjects
    {
        get { return m_TweenObjects; }
    }

    #endregion

    #region Inspector fields

    [SerializeField] private GameObject[] m_TweenObjects;

    /// <summary>
    /// Passed unchanged, together with Speed, to Init of every spawned resource.
    /// </summary>
    [SerializeField] private float m_Acceleration = -10000f;

    [SerializeField]
    private float m_AngularSpeedBase = -100f;

    [SerializeField] private float m_AngularSpeedStep = 60f;

    [SerializeField] private float m_Speed = 2000f;

    /// <summary>
    /// Loaded through InstantiateChild once for each spawned resource.
    /// </summary>
    [SerializeField]
    private string m_ResourceItemPrefabPath = "Prefabs/GUI/Engine/Repair Animation Resource";

    #endregion

    #region Nested types

    private class AnimationItemInfo
    {
        public int m_TextureId;
        public Vector3 m_Position;
    }

    #endregion

    #region Private fields

    /// <summary>
    /// Filled by CacheAnimationInfo and emptied by PlayAnimation; it holds the texture id and a
    /// position value, not the widgets themselves.
    /// </summary>
    private readonly List<AnimationItemInfo> m_CachedAnimationInfo = new List<AnimationItemInfo>();

    #endregion

    #region Action handling

    /// <summary>
    /// Positions are stored in world space and converted into this transform's space only at play
    /// time.
    /// </summary>
    public void CacheAnimationInfo(UIEngineWindowRepairSelector repairItemsSelector)
    {
        // Replaces any earlier snapshot instead of appending to it.
        m_CachedAnimationInfo.Clear();

        foreach (var item in repairItemsSelector.ItemWidgets)
        {
            if (item.SelectedCount > 0)
            {
                var animationData = new AnimationItemInfo();
                animationData.m_TextureId = item.MainImage.TextureId;
                animationData.m_Position = item.MainImage.GetComponent<Transform>().position;

                m_CachedAnimationInfo.Add(animationData);
            }
        }
    }

    public void PlayAnimation()
    {
        // Assume parent object to be original position reference
        var originalPositionReference = GetComponent<Transform>();
        // Each resource gets the base plus the step times its 1-based order, so with the defaults
        // of -100 and 60 the first three spin at -40, 20 and 80.
        float angularSpeed = AngularSpeedBase;

        foreach (var animationData in m_CachedAnimationInfo)
        {
            angularSpeed += AngularSpeedStep;

            // Create resource animation
            var resourceAnimation = CreateResourceAnimation();

            // Activation parameters
            resourceAnimation.Init(animationData.m_TextureId, Speed, angularSpeed, Acceleration);

            // Assign initial local position based on center
            var instanceTransform = resourceAnimation.GetComponent<Transform>();
            // The world point is converted into this transform's local space, and z is zeroed so
            // that the resource lies in this transform's plane.
            Vector3 localPosition = originalPositionReference.InverseTransformPoint(animationData.m_Position);
            localPosition.z = 0;

            Vector3 instanceLocalPosition = localPosition;
            instanceLocalPosition.z = 0;
            instanceTransform.localPosition = instanceLocalPosition;
        }

        m_CachedAnimationInfo.Clear();

        // Process tweens
        foreach (var tweenObject in TweenObjects)
        {
            // Every UITweener under each object restarts from its beginning and plays forward.
            var tweenList = tweenObject.GetComponentsInChildren<UITweener>(); 
            foreach (var tween in tweenList) {
                tween.Reset();            
                tween.Play(true);
            }
        }
    }

    /// <summary>
    /// The prefab at ResourceItemPrefabPath must carry a UIEngineWindowInstallAnimationResource,
    /// which PlayAnimation then initializes.
    /// </summary>
    private UIEngineWindowInstallAnimationResource CreateResourceAnimation()
    {
        var transform = GetComponent<Transform>();
        var created = transform.InstantiateChild(ResourceItemPrefabPath);
        var resourceAnimation = created.GetComponent<UIEngineWindowInstallAnimationResource>();

        return resourceAnimation;
    }

    #endregion
}
