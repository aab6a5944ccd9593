using System;

/// A running bank event (sale or bonus) as the server describes it.
[Serializable]
public class BankEvent
{
	public int id;
	public string localization_name_key;
	public string localization_desc_key;
	public string localization_label_key;
	public int event_type_id;
	public int value;
	public int item_id;
	public long start_time;
	public long end_time;
	public int m_LocationItemId;

	/// Seconds until the event ends.
	public double timeLeft;
}
