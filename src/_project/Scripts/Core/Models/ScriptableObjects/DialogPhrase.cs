using System;

/// A phrase of a dialog: the characters on the left and right (0: none), who speaks and the text's localisation key.
[Serializable]
public class DialogPhrase
{
	public int m_LeftPersonId;
	public int m_RightPersonId;
	public bool m_IsTextLeftPerson;
	public string m_LoaclizationKey;
}
