/// <summary>
/// Dialog panel result: Ok is 0 and Cancel is 1.
/// </summary>
public enum UIDialogPanelResult
{
  Ok,
  Cancel,
}
