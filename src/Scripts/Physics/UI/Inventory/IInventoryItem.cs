using System;

/// An object that an inventory panel shows: a stack of items or an owned engine/wagon.
public interface IInventoryItem
{
    event Action<IInventoryItem> OnRefresh;

    BaseItem Item { get; }

    string Name { get; }

    int Amount { get; }

    bool Usable { get; }

    bool Occupied { get; }

    bool Exploitable { get; }

    ItemPrice Use();
}
