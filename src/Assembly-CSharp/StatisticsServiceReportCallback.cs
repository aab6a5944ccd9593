/*
 * Callback delegate that reports whether a statistics report succeeded.
 */
using UnityEngine;

public delegate void StatisticsServiceReportCallback(bool success  );
