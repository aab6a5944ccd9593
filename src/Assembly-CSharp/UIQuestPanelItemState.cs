/*
 * Quest panel item states Closed, Opening, Opened and Closing take values 0 to 3.
 */
using UnityEngine;

public enum UIQuestPanelItemState
{
  Closed,
  Opening,
  Opened,
  Closing,
}
