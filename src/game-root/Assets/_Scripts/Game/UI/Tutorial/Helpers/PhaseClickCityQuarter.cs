using System.Linq;
using UnityEngine;

/// Points at a quarter of the city on screen (given, or the first with that item and state) and clicks it.
public class PhaseClickCityQuarter : PhaseClick
{
    private BaseQuarterLogic m_Quarter;
    private int m_QuarterItemId;
    private QuarterState m_QuarterState;
    private bool m_FocusCamera;
    private TutorialArrowStyle m_ArrowStyle;
    private bool m_SupressClickAction;
    private float m_ButtonSize;
    private float m_FocusSize;

    public PhaseClickCityQuarter(int quarterItemId, QuarterState quarterState, bool focusCamera, TutorialArrowStyle arrowStyle, bool supressClickAction, float buttonSize, float focusSize)
        : this(null, focusCamera, arrowStyle, supressClickAction, buttonSize, focusSize)
    {
        m_QuarterItemId = quarterItemId;
        m_QuarterState = quarterState;
    }

    public PhaseClickCityQuarter(BaseQuarterLogic quarter, bool focusCamera, TutorialArrowStyle arrowStyle, bool supressClickAction, float buttonSize, float focusSize)
    {
        m_Quarter = quarter;
        m_FocusCamera = focusCamera;
        m_ArrowStyle = arrowStyle;
        m_SupressClickAction = supressClickAction;
        m_ButtonSize = buttonSize;
        m_FocusSize = focusSize;
    }

    protected override GameObject FindTarget()
    {
        CityScreen cityScreen = CityScreenManager.Instance.m_cityScreen;
        if (cityScreen == null || cityScreen.m_cityLogic == null)
        {
            return null;
        }
        BaseQuarterLogic quarter = m_Quarter ?? cityScreen.m_cityLogic.Quarters.FirstOrDefault(q => q.m_item.m_itemId == m_QuarterItemId && q.State == m_QuarterState);
        QuarterView view = quarter != null ? cityScreen.GetQuarterView(quarter.m_id) : null;
        return view != null ? view.gameObject : null;
    }

    protected override Camera FindCamera()
    {
        return GameManager.Instance.m_CityCamera.m_CameraComponent;
    }

    protected override void StartAction()
    {
        GameObject target = FindTarget();
        if (m_FocusCamera && target != null)
        {
            GameManager.Instance.m_CityCamera.StartFocusing(target.transform.position);
        }
    }

    protected override void ClickAction()
    {
        if (!m_SupressClickAction)
        {
            base.ClickAction();
        }
    }

    protected override TutorialArrowStyle GetArrowStyle()
    {
        return m_ArrowStyle;
    }

    protected override float GetButtonSize()
    {
        return m_ButtonSize;
    }

    protected override float GetFocusSize()
    {
        return m_FocusSize;
    }
}
