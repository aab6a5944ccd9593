using System;
using System.Collections.Generic;

[Serializable]
public class ItemPrice
{
    public int m_ItemId;
    public int m_Amount;

    public ItemPrice()
    {
    }

    public ItemPrice(int itemId, int amount)
    {
        m_ItemId = itemId;
        m_Amount = amount;
    }

    public ItemPrice Clone()
    {
        return new ItemPrice(m_ItemId, m_Amount);
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData["id"] = m_ItemId;
        gameData["amount"] = m_Amount;
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        m_ItemId = gameData.GetInt("id", 0);
        m_Amount = gameData.GetInt("amount", 0);
        return m_ItemId != 0;
    }

    public override string ToString()
    {
        return string.Format("[ItemPrice: id={0} amount={1}]", m_ItemId, m_Amount);
    }
}
