using System;
using UnityEngine;

// A location in the locations window: its name, picture and state, and the button that starts or enters it.
public class UILocationItem : MonoBehaviour
{
    public UIBaseButton m_StartButton;
    public UILabel m_NameLabel;
    public UILabel m_StateLabel;
    public UIBaseImage m_Image;

    public event Action<UILocationItem> OnStartButtonClicked;

    public Location Location { get; private set; }

    private void Awake()
    {
        if (m_StartButton != null)
        {
            m_StartButton.OnButtonClick += sender => { if (OnStartButtonClicked != null) OnStartButtonClicked(this); };
        }
    }

    public void Init(Location location)
    {
        Location = location;
        if (m_NameLabel != null)
        {
            m_NameLabel.text = LocMan.GetStr(location.Item.m_itemNameKey);
        }
        if (m_StateLabel != null)
        {
            m_StateLabel.text = LocMan.GetStr(location.State == LocationState.Working ? "location_continue_label" : "location_start_label");
        }
        if (m_Image != null)
        {
            m_Image.TextureId = location.Item.m_itemId;
        }
    }
}
