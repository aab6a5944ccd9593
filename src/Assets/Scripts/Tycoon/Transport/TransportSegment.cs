using UnityEngine;

/// <summary>
/// Сегмент состава на карте (паровоз или вагон): нажатие на него - нажатие на состав (ускорить его контракт).
/// </summary>
public class TransportSegment : MonoBehaviour
{
	public TransportView View { get; set; }

	private void OnClick()
	{
		if (View != null && View.Transport != null)
			View.Transport.CallEvent(ComponentId.Own, UIEventId.OnClick);
	}
}
