/*
 * Writes the localized text for StringKey into whichever UILabelPlus, UILabel or UIWindowCaption
 * sit on the same GameObject. It runs on Start and whenever the key is set; ExecuteInEditMode
 * makes it run in the editor too.
 */
using UnityEngine;


[ExecuteInEditMode]
public class UILocalizeLabel : MonoBehaviour
{
    /// <summary>
    /// Not serialized; filled lazily by GetComponent, and a null result is looked up again on every
    /// access.
    /// </summary>
    [System.NonSerialized]
    private UILabel m_label;

    public UILabel Label
    {
        get
        {
            if (m_label == null)
            {
                m_label = GetComponent<UILabel>();
            }
            return m_label;
        }
    }
    
    [System.NonSerialized]
    private UILabelPlus m_labelPlus;
    
    public UILabelPlus LabelPlus
    {
        get
        {
            if (m_labelPlus == null)
            {
                m_labelPlus = GetComponent<UILabelPlus>();
            }
            return m_labelPlus;
        }
    }
    
    [System.NonSerialized]
    private UIWindowCaption m_WindowCaption;

    public UIWindowCaption WindowCaption
    {
        get
        {
            if (m_WindowCaption == null)
            {
                m_WindowCaption = GetComponent<UIWindowCaption>();
            }
            return m_WindowCaption;
        }
    }

    void Start ()
    {
        SetText();
    }

    [SerializeField]
    private string m_stringKey;

    public string StringKey
    {
        get
        {
            // A null key is normalized to empty before any lookup.
            if (m_stringKey == null)
                m_stringKey = string.Empty;
            return m_stringKey;
        }

        set
        {
            // Setting the key reapplies the text immediately.
            m_stringKey = value;
            SetText();
        }
    }
    
    private void SetText()
    {
        // All present targets are updated, each with its own lookup.
        if (LabelPlus != null)
        {
            LabelPlus.text = LocMan.GetStr(StringKey);
        }
        
        if (Label != null)
        {
            Label.text = LocMan.GetStr(StringKey);
        }

        if (WindowCaption != null)
        {
            m_WindowCaption.SetText(LocMan.GetStr(StringKey));
        }

    }

	// Update is called once per frame
	void Update ()
    {

	}
}
