using Drameren;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//Модель склада

public class MapObjectStorage
{
    private const string ITEMS_KEY = "items";




    /// <summary>
    /// Item id to amount. Entries can remain at 0 after Remove.
    /// </summary>
    private Dictionary<int, int> m_Items = new Dictionary<int, int>();

    private List<int> m_FixedItemIds = new List<int>();

    /// <summary>
    /// Срабатывает при любом изменении количества продуктов
    /// </summary>
    public event Action<MapObjectStorage> Change;



    //Поля


    public Dictionary<int, int> Items
    {
        get
        {
            return m_Items;
        }
    }

    //id продуктов, которые присутствуют на складе всегда (например деньги)
    public List<int> FixedItemIds
    {
        get
        {
            return m_FixedItemIds;
        }
    }



    //Методы


    public void Clear() // Метод очистки хранилища
    {
        // FixedItemIds is left untouched. Change fires even if the storage was already empty.
        m_Items.Clear(); //Очищаем от продуктов

        if (Change != null)
        {
            Change(this); //Сообщаем подписчикам об изменении
        }
    }

    public int GetItemsAmount(int itemId) //Нужно для проверки количества предмета
    {
        int value;
        if (m_Items.TryGetValue(itemId, out value)) //Есть ли данный предмет в словаре? По ключу
        {
            return value; // возвращается значение value и выходит из метода
        }

        return 0;
    }

    public void Deposit(Pay pay) // Депозит, т.е. кладем в хранилище
    {
        // Entries with a non-positive id or amount are skipped. Change fires once per batch, even
        // if no entry was added, but not when m_Items is null.
        if (pay.m_Items != null) // если в том, что мы положили что-то есть
        {
            foreach (var price in pay.m_Items) // для каждого предмета проверяем цену
            {
                if (price.m_ItemId > 0 && price.m_Amount > 0) // если такой есть и его количество больше 0
                {
                    Add(price.m_ItemId, price.m_Amount); // кладем его в хранилище
                }
            }

            if (Change != null)
            {
                Change(this); // сообщаем подписчикам об изменении
            }
        }
    }

    public void Withdraw(Pay pay) // Снимаем предметы, которые имеются в хранилище (чтоб не улетело в минус)
    {
        // No check that enough is held. Each amount is clamped at zero by Remove.
        if (pay.m_Items != null) // если в том, что мы снимаем, что-то есть
        {
            foreach (var price in pay.m_Items) // для каждого предмета проверяем цену
            {
                if (price.m_ItemId > 0 && price.m_Amount > 0) // если такой есть и его количество больше 0
                {
                    Remove(price.m_ItemId, price.m_Amount); // убираем из хранилища
                }
            }

            if (Change != null)
            {
                Change(this); // сообщаем подписчикам об изменении
            }
        }
    }

    public void Deposit(int itemId, int amount)
    {
        // Change fires only when the input is valid.
        if (itemId > 0 && amount > 0) // если предмет есть
        {
            Add(itemId, amount); // кладем в хранилище

            if (Change != null)
            {
                Change(this); // сообщаем подписчикам об изменении
            }
        }
    }

    public void Withdraw(int itemId, int amount)
    {
        if (itemId > 0 && amount > 0)
        {
            Remove(itemId, amount);

            if (Change != null)
            {
                Change(this);
            }
        }
    }

    private void Add(int itemId, int amount)
    {
        int value;
        if (m_Items.TryGetValue(itemId, out value)) // если в словаре имеется интересующий предмет
        {
            m_Items[itemId] = value + amount; // количество этого предмета = текущее + изменение
        }
        else
        {
            m_Items[itemId] = amount; // иначе количество = изменению
        }
    }

    private void Remove(int itemId, int amount)
    {
        int value;
        // Absent items are not created. Holding 3 and removing 5 leaves 0.
        if (m_Items.TryGetValue(itemId, out value)) // если предмет в словаре имеется
        {
            m_Items[itemId] = Mathf.Max(0, value - amount); // количество равно текущее - изменение, но не меньше 0
        }
    }

    public bool IsEmpty() // хранилище пустое ?
    {
        // Entries with zero amount count as empty.
        foreach (KeyValuePair<int, int> pair in m_Items) // для каждого ключа(номера предмета) и его значения
        {
            if (pair.Value > 0) // если значение больше 0, то хранилище не пустое
            {
                return false;
            }
        }

        return true;
    }



    //Serialization


    public Dictionary<string, object> Store() // Сохранение хранилища в словарь
    {
        Dictionary<string, object> itemsData = new Dictionary<string, object>(m_Items.Count);

        foreach (KeyValuePair<int, int> pair in m_Items) // Для каждого предмета в хранилище
        {
            int key = pair.Key;
            int value = pair.Value;

            // Zero amounts are dropped and keys are written as decimal strings, so a restored
            // storage has no zero entries.
            if (value > 0) // если значение предмета больше 0
            {
                itemsData[key.ToString()] = value; //Сохраняем только ненулевые значения в словарь
            }
        }

        Dictionary<string, object> data = new Dictionary<string, object>{

           {ITEMS_KEY, itemsData}
        };

        return data;
    }

    public void Restore(Dictionary<string, object> data) // Считываем содержимое хранилища
    {
        // Existing entries are not cleared. Keys in the data overwrite, and others are kept.
        Dictionary<string, object> itemsData = data.GetData(ITEMS_KEY, null); // данные о предметах или null, если их нет
        if (itemsData != null) // если данные про предметы есть
        {
            foreach (KeyValuePair<string, object> pair in itemsData) // для каждого предмета и его значение
            {
                try
                {
                    // Convert.ToInt32 also accepts numeric values, rounding fractional ones. A bad
                    // entry is logged and skipped while the rest still load.
                    var itemId = Convert.ToInt32(pair.Key); // конвертируем ключ (номер продукта) в int32 и записываем в itemId
                    var amount = Convert.ToInt32(pair.Value); // аналогично, только значение (кол-во)
                    m_Items[itemId] = amount;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }

            // Fires even if every entry failed to convert.
            if (Change != null)
            {
                Change(this);
            }
        }
    }

    public override string ToString() // ответ в виде строки
    {
        // Выводит заголовок MineStorage и содержимое в виде ключ=значение
        StringBuilder builder = new StringBuilder(128);
        // The header reads "MineStorage" for every storage.
        builder.AppendLine("MineStorage:");
        foreach (KeyValuePair<int, int> pair in m_Items)
        {
            builder.Append(pair.Key);
            builder.Append('=');
            builder.Append(pair.Value);
            builder.AppendLine();
        }

        return builder.ToString();
    }
}
