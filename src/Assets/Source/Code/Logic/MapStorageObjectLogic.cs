using System.Collections.Generic;
using Drameren;

/// <summary>
/// Объект карты со складом (рудник, квартал на карте).
/// </summary>
public class MapStorageObjectLogic : MapObjectLogic
{
    private const string STORAGE_KEY = "storage";

    private MapObjectStorage m_Storage = new MapObjectStorage();

    public MapObjectStorage Storage
    {
        get { return m_Storage; }
    }

    // объект держит ресурсы для своих контрактов на своём складе, если у его предмета есть склад
    public bool UseStorage { get; private set; }

    protected void InitializeStorage(BaseItem item)
    {
        UseStorage = item != null && ((item.m_FixedStorageItemids != null && item.m_FixedStorageItemids.Length > 0) || (item.m_StorageContent != null && item.m_StorageContent.Length > 0));
        m_Storage.FixedItemIds.Clear();
        if (item != null && item.m_FixedStorageItemids != null)
        {
            m_Storage.FixedItemIds.AddRange(item.m_FixedStorageItemids);
        }
    }

    // пополняет склад до начального содержимого предмета
    protected void SetupInitialStorage(BaseItem item)
    {
        InitializeStorage(item);
        if (item == null || item.m_StorageContent == null)
        {
            return;
        }
        foreach (ItemPrice price in item.m_StorageContent)
        {
            int lack = price.m_Amount - m_Storage.GetItemsAmount(price.m_ItemId);
            if (lack > 0)
            {
                m_Storage.Deposit(price.m_ItemId, lack);
            }
        }
    }

    public virtual void Store(Dictionary<string, object> gameData)
    {
        gameData[STORAGE_KEY] = m_Storage.Store();
    }

    public virtual bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            return false;
        }
        m_Storage.Clear();
        Dictionary<string, object> storageData = gameData.GetData(STORAGE_KEY, null);
        if (storageData != null)
        {
            m_Storage.Restore(storageData);
        }
        return true;
    }
}
