/// <summary>
/// Immutable result and error strings from a Facebook dialog, set once by the constructor and
/// formatted by ToString into a one-line bracketed description.
/// </summary>
public struct FacebookDialogResult
{
    public readonly string m_Result;    // Success or error result
    public readonly string m_Error;     // Error message

    public FacebookDialogResult(string result, string error)
    {
        m_Result = result;
        m_Error = error;
    }

    public override string ToString()
    {
        return string.Format("[FacebookDialogResult m_Result={0} m_Error={1}]", m_Result, m_Error);
    }
}
