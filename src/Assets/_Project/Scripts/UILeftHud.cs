/*
 * Slides two HUD containers between show and hide positions, either animated over
 * m_AnimationDuration or snapped instantly, and exposes the quest, shield and event panels it
 * holds. The private parameterless wrappers at the end route to Hide and Show, with the Force
 * variants snapping instantly.
 */
using UnityEngine;
using DG.Tweening;


public class UILeftHud: MonoBehaviour
{ 
	public Transform ContainerRight
	{
		get
		{
            return m_ContainerRight;
		}
	}
    
    /// <summary>
    /// The left container is backed by m_Container.
    /// </summary>
    public Transform ContainerLeft
	{
		get
		{
            return m_Container;
        }
	}
    
    [SerializeField] private Transform m_Container;
    [SerializeField] private Transform m_ContainerRight;
    [SerializeField] private UIQuestPanel m_QuestPanel;
    [SerializeField] private UIHUDShieldPanel m_ShieldPanel;
    [SerializeField] private UIEventPanel m_EventsPanel;
    [SerializeField] private float m_AnimationDuration = 0.5f;
    [SerializeField] private Vector3 m_ShowPosition = new Vector3(0,0,0);
    /// <summary>
    /// By default, hiding shifts each container 800 units left of its show position.
    /// </summary>
    [SerializeField] private Vector3 m_HidePosition = new Vector3(-800,0,0);
    [SerializeField] private Vector3 m_ShowPositionRight = new Vector3(0,0,0);
    [SerializeField] private Vector3 m_HidePositionRight = new Vector3(-800,0,0);

    public UIQuestPanel QuestPanel
    {
        get
        {
            return m_QuestPanel;
        }
    }
    
    public UIHUDShieldPanel ShieldPanel
    {
        get
        {
            return m_ShieldPanel;
        }
    }
    
    public UIEventPanel EventsPanel
    {
        get
        {
            return m_EventsPanel;
        }
    }
    
    public void Hide()
    {
        Hide(false);
    }
    
    public void Hide(bool immediate)
    {
        if (immediate)
        {
            // Completes any running tweens on the left container before its position is set
            // directly.
            m_Container.DOComplete();

            m_Container.localPosition = m_HidePosition;
            m_ContainerRight.localPosition = m_HidePositionRight;
        }
        else
        {
            // Both containers move over the same duration, so they arrive together.
            m_Container.SavedDOLocalMove(m_HidePosition, m_AnimationDuration);
            m_ContainerRight.SavedDOLocalMove(m_HidePositionRight, m_AnimationDuration);
        }
    }
    
    public void Show()
    {
        Show(false);
    }
    
    public void Show(bool immediate)
    {
        if (immediate)
        {
            // Same snap order as Hide(true): finish the left container's tweens, then assign both
            // positions.
            m_Container.DOComplete();

            m_Container.localPosition = m_ShowPosition;
            m_ContainerRight.localPosition = m_ShowPositionRight;
        }
        else
        {
            m_Container.SavedDOLocalMove(m_ShowPosition, m_AnimationDuration);
            m_ContainerRight.SavedDOLocalMove(m_ShowPositionRight, m_AnimationDuration);
        }
    }
    
    // Event Response special methods.
    private void HideHud()
    {
        Hide();
    }
    
    private void ShowHud()
    {
        Show();
    }

    private void ForceHideHud()
    {
        Hide(true);
    }

    private void ForceShowHud()
    {
        Show(true);
    }
}
