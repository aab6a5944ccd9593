/*
 * Replays a fly-away animation of the resource icons shown in a container. CacheAnimationInfo
 * snapshots each UIBaseImage under ResourcesContainer as a texture id plus a position in this
 * object's local space. PlayAnimation later spawns one UIEngineWindowInstallAnimationResource per
 * snapshot, and each spawned object then moves and destroys itself. The cache must be filled
 * before PlayAnimation runs, and it stays until the next CacheAnimationInfo, so one snapshot can
 * be played more than once.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIEngineWindowInstallAnimation : MonoBehaviour
{
    #region Types

    /// <summary>
    /// Snapshot of one icon: which texture to show and where it started, flattened to z = 0.
    /// </summary>
    private struct ResourceAnimationInfo
    {
        public int m_TextureId;
        public Vector3 m_Position;
    }

    #endregion

    #region Fields

    [SerializeField]
    private Transform m_ResourcesContainer;
    [SerializeField]
    private float m_Acceleration = -10000.0f;
    [SerializeField]
    private float m_AngularSpeedBase = -100.0f;
    [SerializeField]
    private float m_AngularSpeedStep = 60.0f;
    [SerializeField]
    private float m_Speed = 2000.0f;
    [SerializeField]
    private string m_ResourceItemPrefabPath = "Prefabs/GUI/Engine/Install Animation Resource";

    /// <summary>
    /// Filled by CacheAnimationInfo and read by PlayAnimation. It is empty until the first cache
    /// call, and in that case PlayAnimation spawns nothing.
    /// </summary>
    private List<ResourceAnimationInfo> m_CachedResourceAnimationInfo = new List<ResourceAnimationInfo>();

    #endregion

    #region Properties

    public Transform ResourcesContainer
    {
        get { return m_ResourcesContainer; }
    }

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

    #endregion

    #region Methods

    public void CacheAnimationInfo()
    {
        Transform transformComponent = GetComponent<Transform>();

        // Each call replaces the snapshot rather than appending to it.
        m_CachedResourceAnimationInfo.Clear();

        foreach(UIBaseImage curImage in ResourcesContainer.GetComponentsInChildren<UIBaseImage>())
        {
            int textureId = curImage.TextureId;
            // The icon's world position is converted into this transform's space so PlayAnimation
            // can assign it directly as localPosition of the spawned objects, wherever the
            // container sits.
            Vector3 position = transformComponent.InverseTransformPoint(curImage.GetComponent<Transform>().position);
            position.z = 0.0f;

            m_CachedResourceAnimationInfo.Add(new ResourceAnimationInfo() { m_TextureId = textureId, m_Position = position });
        }
    }

    public void PlayAnimation()
    {
        float angularSpeed = AngularSpeedBase;

        foreach (ResourceAnimationInfo curInfo in m_CachedResourceAnimationInfo)
        {
            // The step is added before use, so with the defaults the first icon spins at -40, the
            // second at 20 and the third at 80, giving each a different rotation.
            angularSpeed += AngularSpeedStep;

            UIEngineWindowInstallAnimationResource resource = CreateResourceAnimation();
            resource.Init(curInfo.m_TextureId, Speed, angularSpeed, Acceleration);

            Vector3 position = curInfo.m_Position;
            position.z = 0.0f;

            resource.GetComponent<Transform>().localPosition = position;
        }
    }
    /// <summary>
    /// Instantiates the prefab at ResourceItemPrefabPath through InstantiateChild on this transform
    /// and returns its animation component.
    /// </summary>
    private UIEngineWindowInstallAnimationResource CreateResourceAnimation()
    {
        Transform transformComponent = GetComponent<Transform>();

        GameObject resourceObject = transformComponent.InstantiateChild(ResourceItemPrefabPath);

        UIEngineWindowInstallAnimationResource resource = resourceObject.GetComponent<UIEngineWindowInstallAnimationResource>();

        return resource;
    }

    #endregion
}
