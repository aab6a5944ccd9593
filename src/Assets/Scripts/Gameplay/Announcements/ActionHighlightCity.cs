/*
 * On the global map, shows a five-second guide on the assigned city sprite, focuses the map camera
 * on it and finishes after five seconds.
 */
using UnityEngine;

public class ActionHighlightCity : BaseAction
{
    public CityMapSprite m_cityView;
    public BaseGuide m_GuideObject;

    private void Awake()
    {
        this.GlobalEvent = GlobalEvent.ShowGlobalMap;
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        if (globalEvent == this.GlobalEvent)
            return true;
        else
            return false;
    }
    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);

        // The guide is kept so that Terminate can hide it, which it does only when a guide exists.
        m_GuideObject = m_cityView.ShowGuide(5f);
        GameManager.Instance.m_MapCamera.StartFocusing(m_cityView.transform.position);

        this.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
        if (m_GuideObject != null)
            m_GuideObject.HideGuide();
    }
}
