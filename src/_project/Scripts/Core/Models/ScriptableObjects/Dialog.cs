using System;

/// A dialog shown for a quest: its phrases in order.
[Serializable]
public class Dialog
{
	public int m_QuestId;
	public DialogPhrase[] m_Phrases = new DialogPhrase[0];
}
