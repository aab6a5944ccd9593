/*
 * Groups inventory entries into summary proxies, one per distinct item and occupied flag.
 * GroupByItem is the only place the proxies are filled in: it sums the amounts of the entries it
 * merges and keeps those entries in InventoryItems, so callers can show a total and still reach
 * the individual entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public sealed class InventoryItemProxy : IInventoryItem {

  /// <summary>
  /// Not read or written anywhere in this class.
  /// </summary>
  public object m_UserData;

  /// <summary>
  /// The entries merged into this proxy, in input order. The constructor creates the list, so
  /// GroupByItem can add to it without a null check.
  /// </summary>
  public List<IInventoryItem> InventoryItems { get; set; }

  public InventoryItemProxy() {
    InventoryItems = new List<IInventoryItem>();
  }

  public BaseItem Item { get; set; }

  public string Name { get; set; }

  public int Amount { get; set; }

  public bool Usable { get; set; }

  public bool Occupied { get; set; }

  /// <summary>
  /// Was added to avoid exception, cause sub class InventoryItemProxy method Use() is not implemented
  /// </summary>
  /// <returns></returns>
  public ItemPrice Use() {
    return null;
  }

  public event Action<IInventoryItem> OnRefresh;

  /// <summary>
  /// Entries that are not IInventoryItem are skipped. Groups appear in the order their first entry
  /// appears. For example, amounts 2 and 3 unoccupied plus 1 occupied, all for the same item, give
  /// two proxies with amounts 5 and 1.
  /// </summary>
  public static List<InventoryItemProxy> GroupByItem( IEnumerable items ) {
    var inventoryItemList = new List<InventoryItemProxy>();

    foreach( var subjectItem in items ) {
      var inventoryItem = subjectItem as IInventoryItem;
      if( inventoryItem != null ) {
        // Linear search, so the cost grows with the number of groups for every entry. Items are
        // matched with ==.
        var existItem = inventoryItemList.FirstOrDefault( i => i.Item == inventoryItem.Item &&
                                                               i.Occupied == inventoryItem.Occupied );
        if( existItem == null ) {
          existItem = new InventoryItemProxy();
          existItem.Amount = 0;
          existItem.Item = inventoryItem.Item;
          existItem.Name = inventoryItem.Name;
          // A grouped proxy is never marked usable, whatever its source entries are.
          existItem.Usable = false;
          existItem.Occupied = inventoryItem.Occupied;
          inventoryItemList.Add( existItem );
        }

        existItem.Amount += inventoryItem.Amount;
        existItem.InventoryItems.Add( inventoryItem );
      }
    }
    return inventoryItemList;
  }

  public bool Exploitable { get; set; }

  public bool Broken { get; set; }
}
