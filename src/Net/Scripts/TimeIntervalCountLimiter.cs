using System.Collections.Generic;
using Drameren;

/// Allows at most a count of events in an interval that starts with the first event after the previous one ran out.
public class TimeIntervalCountLimiter
{
   private long m_IntervalDuration;
   private long m_MaxCount;
   private long m_IntervalStart;
   private long m_Count;

   public TimeIntervalCountLimiter(long intervalDuration, long maxCount)
   {
      SetParameters(intervalDuration, maxCount);
   }

   public void SetParameters(long intervalDuration, long maxCount)
   {
      m_IntervalDuration = intervalDuration;
      m_MaxCount = maxCount;
   }

   public bool CanIncrement()
   {
      return CurrentCount() < m_MaxCount;
   }

   public void IncrementCount()
   {
      if (CurrentCount() == 0)
         m_IntervalStart = Tools.GetUnixTimeInSeconds();
      m_Count++;
   }

   private long CurrentCount()
   {
      if (Tools.GetUnixTimeInSeconds() >= m_IntervalStart + m_IntervalDuration)
         m_Count = 0;
      return m_Count;
   }

   public Dictionary<string, object> Store()
   {
      return new Dictionary<string, object> { { "interval_start", m_IntervalStart }, { "count", m_Count } };
   }

   public void Restore(Dictionary<string, object> data)
   {
      m_IntervalStart = data.GetLong("interval_start", 0);
      m_Count = data.GetLong("count", 0);
   }
}
