using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Базовый контейнер объектов карты: держит их дочерними объектами.
/// </summary>
public class BaseContainer : MonoBehaviour
{
    public void DeleteAllChildObjects()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }
        foreach (GameObject child in children)
        {
            Drameren.Tools.Destroy(child);
        }
    }
}
