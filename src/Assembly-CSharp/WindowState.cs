/*
 * Window states: Initializing (0), Opened, OpenedAndFocused, Closed (3).
 */
using UnityEngine;


public enum WindowState {
  Initializing,
  Opened,
  OpenedAndFocused,
  Closed
}
