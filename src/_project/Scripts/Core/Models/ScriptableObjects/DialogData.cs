/*
 * Asset holding dialogs; the array starts empty, not null.
 */
using UnityEngine;

public class DialogData : ScriptableObject
{
	public Dialog[]	m_Dialogs = new Dialog[0];
}
