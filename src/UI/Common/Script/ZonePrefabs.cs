/*
 * Serializable wrapper, so Unity can serialize a prefab array as a field.
 */
using UnityEngine;


[System.Serializable]
public class ZonePrefabs
{
	public GameObject[]	m_prefabs;
}
