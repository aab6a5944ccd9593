/*
 * Times code sections with a wrapped Stopwatch and records labelled checkpoints. Start opens a new
 * checkpoint list and starts timing. SaveLog stores the current elapsed milliseconds with a
 * message, and GetLogHistory joins the saved entries into text. ElapsedSeconds and LogElapsed read
 * the time without needing Stop first.
 */
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Debug = UnityEngine.Debug;


namespace GameDiagnostics
{
    public class Watch
    {
        public Watch()
        {
            m_pStopwatch = new System.Diagnostics.Stopwatch();
        }

        public Watch(string sName)
        {
            m_pStopwatch = new System.Diagnostics.Stopwatch();
            Name = sName;
        }

        public string Name { get; private set; }

        public void Start()
        {
            // Each Start drops earlier checkpoints, but the stopwatch keeps its accumulated time
            // unless Reset was called, and Reset does not clear the list.
            m_LogList = new List<LogData>();
            m_pStopwatch.Start();
        }

        public void Stop()
        {
            m_pStopwatch.Stop();
        }

        public void Reset()
        {
            m_pStopwatch.Reset();
        }

        public double ElapsedSeconds
        {
            get
            {
                // The watch is stopped and started again around the read, so a watch that was
                // stopped is running after this getter returns.
                m_pStopwatch.Stop();
                double result = m_pStopwatch.Elapsed.TotalSeconds;
                m_pStopwatch.Start();

                return result;
            }
        }

        public void SaveLog(string log)
        {
            LogData logData = new LogData();

            // The stopwatch's whole-millisecond count is stored as a float.
            logData.Milliseconds = m_pStopwatch.ElapsedMilliseconds;
            logData.Log = log;

            m_LogList.Add(logData);
        }

        public string GetLogHistory()
        {
            string result = string.Empty;

            for (int i = 0; i < m_LogList.Count; i++)
            {
                // Each entry becomes one line, e.g. "Log: load; Time: 250\n"; an empty list gives
                // an empty string.
                result = result + "Log: " + m_LogList[i].Log + "; Time: " + m_LogList[i].Milliseconds + "\n";
            }

            return result;
        }

        public void LogElapsed()
        {
            if (!LOG_ENABLED)
                return;

            Debug.Log("Watch: " + Name + " Elapsed Time: " + ElapsedSeconds);
        }

        public void LogElapsed(string sStep)
        {
            if (!LOG_ENABLED)
                return;

            Debug.Log("Watch: " + Name + " " + sStep + " Elapsed Time: " + ElapsedSeconds);
        }

        private bool LOG_ENABLED = false;

        private Stopwatch m_pStopwatch;

        private List<LogData> m_LogList = new List<LogData>();

        public class LogData
        {
            public LogData() { }
            public float Milliseconds { get; set; }
            public string Log { get; set; }
        }
    }
}
