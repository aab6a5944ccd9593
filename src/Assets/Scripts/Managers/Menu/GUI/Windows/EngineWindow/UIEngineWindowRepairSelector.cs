using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The choice of items to repair with: its item widgets and how many of each are chosen.
public class UIEngineWindowRepairSelector : MonoBehaviour
{
    public List<UIEngineWindowRepairSelectorItem> ItemWidgets
    {
        get { return GetComponentsInChildren<UIEngineWindowRepairSelectorItem>().ToList(); }
    }
}
