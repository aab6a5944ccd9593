using System.Linq;

/// <summary>
/// Тексты и картинки для типов кварталов города.
/// </summary>
public static class QuarterUtility
{
    public static string GetQuarterTypeName(QuarterItem.QuarterType quarterType)
    {
        return LocMan.GetStr("quarter_type_" + quarterType.ToString().ToLowerInvariant());
    }

    // картинка типа - картинка квартала этого типа самого низкого уровня
    public static int GetQuarterTypeTextureId(QuarterItem.QuarterType quarterType)
    {
        QuarterItem item = PrefabData<ItemManager>.Instance.GetItems<QuarterItem>(true).Where(q => q.m_type == quarterType).OrderBy(q => q.m_itemLevel).FirstOrDefault();
        return item != null ? item.m_itemId : 0;
    }

    // описание квартала и сколько кварталов этого типа уже стоит в городе из разрешённых
    public static string BuildQuarterInfoMessage(CityScreenLogic city, QuarterItem quarterItem)
    {
        string message = LocMan.GetStr(quarterItem.m_itemDescriptionKey);
        int max = city != null ? city.GetMaxQuartersCountForType(quarterItem.m_type) : 0;
        if (max > 0)
        {
            int built = city.GetQuarters(quarterItem.m_type).Count(q => q.State != QuarterState.WaitForBuilding);
            message += "\n" + LocMan.GetStrFormat("quarter_info_limit", GetQuarterTypeName(quarterItem.m_type), built, max);
        }
        return message;
    }
}
