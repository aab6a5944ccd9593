/*
 * Quest list states, including the opening, closing, removing and inserting transitions.
 */
using UnityEngine;

public enum UIQuestListState
{
  Closed,
  Opening,
  Opened,
  Closing,
  Removing,
  Inserting,
}
