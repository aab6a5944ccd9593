using UnityEngine;

// An item of the repair selector: its picture and how many of it are chosen.
public class UIEngineWindowRepairSelectorItem : MonoBehaviour
{
    [SerializeField] private UIBaseImage m_MainImage;

    public UIBaseImage MainImage { get { return m_MainImage; } }

    public int SelectedCount { get; set; }
}
