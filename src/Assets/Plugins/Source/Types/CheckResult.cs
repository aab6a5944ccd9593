/*
 * Result of a check: a success flag, a message, and an optional fix action with its label.
 */
using I2.Loc;
using System;

namespace Drameren
{
    public class CheckResult
    {
        public bool m_Success;
        public string m_Message;
        public string m_FixActionMessage;
        public Action m_FixAction;

        /// <summary>
        /// Lets a result be tested directly in a condition.
        /// </summary>
        public static implicit operator bool(CheckResult result)
        {
            return result.m_Success;
        }

        public static CheckResult DefaultSuccess
        {
            // Each access builds a new instance, so callers can change it without affecting
            // others.
            get {
                return new CheckResult {m_Success = true};
            }
        }

        public static CheckResult DefaultFail
        {
            get {
                var result = new CheckResult();
                result.m_Success = false;
                // The failure carries the localised default error text.
                result.m_Message = LocMan.GetStr("default_error");
                return result;
            }
        }
    }
}
