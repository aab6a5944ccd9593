/*
 * Serializable record of a static city decoration: an id, a sprite name and a position, of which
 * only the position can be changed after construction.
 */
using UnityEngine;

[System.Serializable]
public class CityStaticObject
{
    [SerializeField] private int _id;
    [SerializeField] private string _spriteName;
    [SerializeField] private Vector2 _position;

    public CityStaticObject(int id, string spriteName, Vector2 position)
    {
        _id = id;
        _spriteName = spriteName;
        _position = position;
    }

    public int m_id
    {
        get { return _id; }
    }

    public string m_spriteName
    {
        get { return _spriteName; }
    }

    public Vector2 m_position
    {
        // Vector2 is a struct, so the getter returns a copy, and changing the returned value does
        // not move the object.
        get { return _position;}
        set { _position = value; }
    }
}
