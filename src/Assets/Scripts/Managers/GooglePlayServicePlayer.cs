/// A Google Play Games player.
public class GooglePlayServicePlayer
{
    public string m_Id;
    public string m_Name;
    public string m_ImageUrl;
}
