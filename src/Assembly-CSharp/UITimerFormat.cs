/*
 * Timer display formats. DHMS_Symbols is 0, so it is the default.
 */
using UnityEngine;

public enum UITimerFormat
{
  DHMS_Symbols,
  HHMM_Colon,
  HHMMSS_Colon,
}
