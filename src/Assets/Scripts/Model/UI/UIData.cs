/*
 * Pairs a command string with an untyped data object payload.
 */
using UnityEngine;

public class UIData
{
    public string m_command;
    public object m_data;
}
