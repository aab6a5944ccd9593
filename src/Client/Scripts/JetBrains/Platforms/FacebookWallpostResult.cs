// Contains results from profile feed
public struct FacebookWallpostResult
{
    public string m_PostId;
    public string m_Error;

    /// <summary>
    /// True only when there is no error text and a post ID exists, so a result with both strings
    /// empty counts as a failure.
    /// </summary>
    public bool Success
    {
        get { return string.IsNullOrEmpty(m_Error) && !string.IsNullOrEmpty(m_PostId); }
    }

    /// <summary>
    /// Starts with empty strings rather than nulls, which Success reports as a failure until a post
    /// ID is set.
    /// </summary>
    public static FacebookWallpostResult Default
    {
        get { return new FacebookWallpostResult { m_PostId = string.Empty, m_Error = string.Empty }; }
    }

    public override string ToString()
    {
        return string.Format("[FacebookWallpostResult: m_PostId={0} m_Error={1}]", m_PostId, m_Error);
    }
}
