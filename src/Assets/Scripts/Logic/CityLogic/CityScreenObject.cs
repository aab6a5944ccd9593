/*
 * Attaches a single integer id to a city screen GameObject.
 */
using UnityEngine;

public class CityScreenObject : MonoBehaviour {

	public int m_id;
}
