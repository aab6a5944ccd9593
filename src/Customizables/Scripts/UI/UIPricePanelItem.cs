/*
 * One resource entry of a price panel. The properties pass straight through to the icon's texture
 * id and the label's text and color, and SetLackColor switches the label between m_LackColor and
 * m_BaseColor.
 */
using UnityEngine;

public class UIPricePanelItem : MonoBehaviour {
	[SerializeField]
	private UIBaseImagePlus m_resourceIcon;	
	[SerializeField]
	private UILabel m_resourceLabel;
	[SerializeField]
	private Color m_LackColor = Color.red;
    [SerializeField]
    private Color m_BaseColor = Color.white;

	public int m_IconID {
		get {return m_resourceIcon.TextureId;}
		set {m_resourceIcon.TextureId = value;}
	}
	
	public string m_Amount {
		get {return m_resourceLabel.text;}
		set {m_resourceLabel.text = value;}
	}
	public Color m_Color {
		get {return m_resourceLabel.color;}
		set {m_resourceLabel.color = value;}
	}
	
	public int m_renderLayer {
        get {return gameObject.layer;}
        set { 
            gameObject.layer = value;
            // GetComponentsInChildren includes this object's own transform and by default skips
            // inactive children, which keep their layer.
            foreach(Transform child in GetComponentsInChildren<Transform>()){
                child.gameObject.layer = value;
            }
         }
    }
	
	public void SetLackColor(bool lack) {
		m_resourceLabel.color = lack ? m_LackColor : m_BaseColor;
	}
}
