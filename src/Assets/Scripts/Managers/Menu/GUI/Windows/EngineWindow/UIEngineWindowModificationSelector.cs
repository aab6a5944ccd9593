/*
 * Shows a horizontal row of modification slots for either a TransportEngine or a TransportItem,
 * both held as untyped Data, and tracks which slot the player has picked. Each data change goes
 * through Refresh, which fetches the item list by id from ItemManager, rebuilds one prefab widget
 * per item under this transform, and then clears the selection. Clicks on a widget come back
 * through OnItemSelectButtonClicked into SelectModificationItem, which updates the Selected flag
 * of each child widget and raises SelectedModificationItemChange. Items, ItemsWidgets and
 * SelectedItem are replaced on every refresh, so references taken before a refresh go stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIEngineWindowModificationSelector : UIDataWidget<object>
{
    #region Public events

    /// <summary>
    /// Raised only when the selection actually changes, including the change back to null after a
    /// refresh that had a selection.
    /// </summary>
    public event Action<UIEngineWindowModificationSelector, EngineModificationItem> SelectedModificationItemChange;

    #endregion

    #region Public properties

    public List<EngineModificationItem> Items { get; private set; }

    public EngineModificationItem SelectedItem { get; private set; }

    public List<UIEngineWindowModificationSelectorItem> ItemsWidgets
    {
        get { return m_ItemsWidgets; }
    }

    #endregion

    #region Private constants

    /// <summary>
    /// Horizontal step, in local units, between neighbouring slots when ArrangeChildren lays them
    /// out.
    /// </summary>
    private const float ELEMENT_WIDTH = 206f;

    #endregion

    #region Private fields

    private List<UIEngineWindowModificationSelectorItem> m_ItemsWidgets =
        new List<UIEngineWindowModificationSelectorItem>();

    #endregion

    #region Public methods

    protected override void OnDataChanged()
    {
        base.OnDataChanged();
        Refresh();
    }

    /// <summary>
    /// Any Data that is neither kind, including null, ends in an empty row and a null selection.
    /// </summary>
    public void Refresh()
    {
        if (Data is TransportEngine)
        {
            DisplayEngineContent(Data as TransportEngine);
        }
        else if (Data is TransportItem)
        {
            DisplayEngineItemContent(Data as TransportItem);
        }
        else
        {
            DisplayEmptyContent();
        }
    }

    #endregion

    #region Event handling

    private void OnItemSelectButtonClicked(UIEngineWindowModificationSelectorItem sender)
    {
        SelectModificationItem(sender.Data);
    }

    #endregion

    #region Action handling

    public void SelectModificationItem(EngineModificationItem modificationItem)
    {
        // Selecting the item that is already selected does nothing: no widget update and no event.
        if (SelectedItem != modificationItem)
        {
            SelectedItem = modificationItem;

            // Widgets are looked up under this transform instead of through ItemsWidgets, so every
            // child widget gets its flag.
            var widgets = GetComponentsInChildren<UIEngineWindowModificationSelectorItem>();
            foreach (var widget in widgets)
            {
                widget.Selected = (widget.Data == SelectedItem);
            }

            if (SelectedModificationItemChange != null)
                SelectedModificationItemChange(this, SelectedItem);
        }
    }

    public void ShowPointerOnModificationItem(EngineModificationItem item, Camera camera)
    {
        // Returns quietly when the current row has no widget for the item.
        var widget = ItemsWidgets.FirstOrDefault(w => w.Data == item);
        if (widget == null)
            return;

        // The pointer sits half the widget's bounded height above its transform, so a widget 80
        // units tall gets an offset of 40; clearing existing pointers first leaves only this one
        // on screen.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(widget.transform);
        float height = bounds.size.y;

        GUIManager.Instance.m_Pointer.RemoveAllPointers();
        GUIManager.Instance.m_Pointer.ShowPointer(widget.transform, new Vector3(0, height / 2, 0), camera, this, 5f);
    }

    #endregion

    #region Implementation

    private void DisplayEngineContent(TransportEngine engine)
    {
        // Retrieve items and display them
        Items =
            PrefabData<ItemManager>.Instance.GetItems<EngineModificationItem>(engine.ItemData.m_ModificationItemIds).
                ToList();
        // The widgets are built while SelectedItem still holds the previous selection; the next
        // call resets it to null and clears their flags.
        DisplayModificationItems(Items);
        SelectModificationItem(null);
    }

    private void DisplayEngineItemContent(TransportItem engineItem)
    {
        // Retrieve items and display them
        Items =
            PrefabData<ItemManager>.Instance.GetItems<EngineModificationItem>(engineItem.m_ModificationItemIds).
                ToList();
        DisplayModificationItems(Items);
        SelectModificationItem(null);
    }

    private void DisplayEmptyContent()
    {
        Items = new List<EngineModificationItem>();
        DisplayModificationItems(Items);
        SelectModificationItem(null);
    }

    private void DisplayModificationItems(List<EngineModificationItem> items)
    {
        var container = GetComponent<Transform>();
        // Old widgets and the old list are discarded first so that slots from previous data never
        // remain.
        container.DestroyChildren();
        ItemsWidgets.Clear();

        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var obj = container.InstantiateChild("Prefabs/GUI/Engine/Modification Item");
                // Zero-padded names keep name order equal to index order, so "000002" sorts before
                // "000010".
                obj.name = i.ToString("D6");

                var created = obj.GetComponent<UIEngineWindowModificationSelectorItem>();
                created.Data = items[i];
                created.Selected = (created.Data == SelectedItem);

                // Rebind events
                created.SelectButtonClick += OnItemSelectButtonClicked;

                // Determine shape
                if (i == 0)
                {
                    // The first slot gets the left cap and the last gets the right cap: one item
                    // yields only a Left slot, two yield Left and Right, and three put a Middle
                    // between them.
                    created.ShapeStyle = UIEngineWindowModificationSelectorItem.ShapeStyleType.Left;
                }
                else if (i == items.Count - 1)
                {
                    created.ShapeStyle = UIEngineWindowModificationSelectorItem.ShapeStyleType.Right;
                }
                else
                {
                    created.ShapeStyle = UIEngineWindowModificationSelectorItem.ShapeStyleType.Middle;
                }

                // Determine display type
                if (Data is TransportEngine)
                {
                    // Slots below the engine's modification level count as installed: with Level
                    // 2, slots 0 and 1 are Installed, and each later slot is Researched or
                    // Unresearched depending on CheckUnlockResearches.
                    if (i < (Data as TransportEngine).Modification.Level)
                    {
                        created.DisplayStyle = UIEngineWindowModificationSelectorItem.DisplayStyleType.Installed;
                    }
                    else if (items[i].CheckUnlockResearches(null))
                    {
                        created.DisplayStyle = UIEngineWindowModificationSelectorItem.DisplayStyleType.Researched;
                    }
                    else
                    {
                        created.DisplayStyle = UIEngineWindowModificationSelectorItem.DisplayStyleType.Unresearched;
                    }
                }
                else
                {
                    // Any non-engine Data, such as a TransportItem, shows all its slots as
                    // Preview.
                    created.DisplayStyle = UIEngineWindowModificationSelectorItem.DisplayStyleType.Preview;
                }

                // Refresh
                created.Refresh();

                ItemsWidgets.Add(created);
            }

            // Arrange items
            GetComponent<Transform>().ArrangeChildren(new Vector3(ELEMENT_WIDTH, 0), true, true);
        }
    }

    #endregion
}
