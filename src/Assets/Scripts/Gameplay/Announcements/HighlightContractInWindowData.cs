using System.Collections.Generic;

/// Which contracts a window should point at: by contract item, limited to cities and mines (empty = any), or the highest level one.
public class HighlightContractInWindowData
{
    public List<int> m_ContractItemIds = new List<int>();
    public List<int> m_CityIds = new List<int>();
    public List<int> m_MineIds = new List<int>();
    public bool m_HighlightHighestLevelContract;
}
