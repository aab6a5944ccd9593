using System;

[Serializable]
public class ItemLockParameter
{
    public int m_Id;
    public int m_Value;
}
