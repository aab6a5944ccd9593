/*
 * Component holding a window prefab transform, with empty Start, Update and OnClick handlers.
 */
using LorvoRiaUtils;
using UnityEngine;

public class OnClickToggleWindow : MonoBehaviour 
{
	public Transform m_prefabWindow;
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}
	
	void OnClick () 
	{	
	}
}
