/// Easing of a value from start by distance over a duration (Robert Penner's "back" equations: they overshoot
/// the ends a little). Elapsed time past the duration counts as the duration.
public static class Interpolate {

  private const float BACK_OVERSHOOT = 1.70158f;

  /// Starts by moving a little backwards, then speeds to start + distance.
  public static float BackEaseIn(float start, float distance, float elapsedTime, float duration) {
    float t = Progress(elapsedTime, duration);
    return distance * t * t * ((BACK_OVERSHOOT + 1) * t - BACK_OVERSHOOT) + start;
  }

  /// Moves fast, passes start + distance a little, and settles on it.
  public static float BackEaseOut(float start, float distance, float elapsedTime, float duration) {
    float t = Progress(elapsedTime, duration) - 1;
    return distance * (t * t * ((BACK_OVERSHOOT + 1) * t + BACK_OVERSHOOT) + 1) + start;
  }

  private static float Progress(float elapsedTime, float duration) {
    return duration > 0 ? UnityEngine.Mathf.Clamp01(elapsedTime / duration) : 1;
  }
}
