/// The server's settings of a video offer (GameResumeCommand's "video_offers").
public class FyberOfferParameters
{
   public int m_Id;
   public bool m_Enabled;
   public long m_IntervalDuration;
   public long m_MaxOffersCount;
}
