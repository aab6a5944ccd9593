using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Вид состава на карте: паровоз и вагоны (сегменты) едут по маршруту туда и обратно за время контракта.
/// </summary>
public class TransportView : MonoBehaviour
{
	private const float SEGMENT_SPACING = 0.02f;

	private readonly List<Transform> m_Segments = new List<Transform>();

	public TransportLogic Transport { get; private set; }

	/// <summary>Сегменты состава: [0] - паровоз, далее вагоны</summary>
	public List<Transform> Segments { get { return m_Segments; } }

	public void Bind(TransportLogic transport)
	{
		Transport = transport;
		transport.View = this;
		AddSegment(transport.Engine.ItemData.m_itemId, "Train");
		foreach (var wagon in transport.Wagons)
			AddSegment(wagon.ItemData.m_itemId, "Wagon");
		UpdatePosition();
	}

	private void AddSegment(int itemId, string defaultName)
	{
		GameObject prefab = Drameren.Tools.CreateTransportPrefab(itemId, defaultName);
		GameObject segment = prefab != null ? Drameren.Tools.Instantiate(prefab, gameObject) : new GameObject(defaultName);
		segment.transform.parent = transform;
		segment.AddComponent<TransportSegment>().View = this;
		m_Segments.Add(segment.transform);
	}

	private void Update()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		if (Transport == null || Transport.Route == null)
			return;
		bool back;
		float phase = Transport.GetMovePhase(out back);
		bool reverse = Transport.Reverse != back;
		for (int i = 0; i < m_Segments.Count; i++)
		{
			float segmentPhase = Mathf.Clamp01(phase - i * SEGMENT_SPACING);
			m_Segments[i].position = Transport.Route.GetPoint(segmentPhase, reverse).m_Position;
		}
	}

	private void OnDestroy()
	{
		if (Transport != null && Transport.View == this)
			Transport.View = null;
	}
}
