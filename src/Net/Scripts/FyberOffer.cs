using System.Collections.Generic;

/// A kind of video offer: on if the server enables it, limited to a count per time interval.
public class FyberOffer
{
   public int m_Id;
   public bool m_Enabled;
   public TimeIntervalCountLimiter m_Limiter;

   public bool CanStart()
   {
      return m_Enabled && m_Limiter.CanIncrement();
   }

   public Dictionary<string, object> Store()
   {
      return m_Limiter.Store();
   }

   public void Restore(Dictionary<string, object> data)
   {
      m_Limiter.Restore(data);
   }
}
