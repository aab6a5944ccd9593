/*
 * Shows quest progress as a filled slider, a "current/total" label and step markers spaced evenly
 * along the bar.
 */
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class UIQuestProgressBar : UISlider
{
    [SerializeField]
    private UILabel m_ProgressLabel;

    [SerializeField]
    private GameObject[] m_Points;

    public void Display(int currentStep, int stepCount)
    {
        // A zero or negative total leaves the previous display unchanged.
        if (stepCount <= 0)
        {
            return;
        }

        sliderValue = currentStep/(float)stepCount;
        // Example: 2 of 4 steps sets the slider to 0.5 and shows up to 3 markers at 1/4, 2/4 and
        // 3/4 of the width; the remaining markers are hidden.
        int visibleCount = Mathf.Min(m_Points.Length, stepCount - 1);

        Vector3 step = Vector3.right*(fullSize.x/stepCount);
        for (int i = 0; i < visibleCount; i++)
        {
            m_Points[i].SetActive(true);
            m_Points[i].transform.localPosition = step*(i + 1);
        }

        for (int i = visibleCount; i < m_Points.Length; i++)
        {
            m_Points[i].SetActive(false);
        }

        m_ProgressLabel.text = string.Format("{0}/{1}", currentStep, stepCount);
    }
}
