/*
 * Loads one background prefab on Start, using the LD path under SD quality and the HD path
 * otherwise, and instantiates it under this object from Prefabs/Backgrounds/. If the load does not
 * give a GameObject, nothing is created.
 */
using UnityEngine;

public class BackgoundSimpleLoader : MonoBehaviour
{
    public string m_BackgroundPathHD;
    public string m_BackgroundPathLD;
    
    void Start()
    {
        // load background object
        if (Quality.Current == Quality.QualityType.SD)
        {
            LoadBackground(m_BackgroundPathLD);
        }
        else
        {
            LoadBackground(m_BackgroundPathHD);
        }
    }

    private void LoadBackground(string path)
    {
        GameObject backgroundPrefab = DynamicContentProvider.Load("Prefabs/Backgrounds/" + path) as GameObject;
        if (backgroundPrefab != null)
        {
            GameObject background = (GameObject)GameObject.Instantiate(backgroundPrefab);
            background.transform.parent = transform;
        }
    }
}
