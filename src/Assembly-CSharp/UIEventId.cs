/*
 * UI event ids, each tagged with a StringValue attribute that matches its member name.
 */
using UnityEngine;
using LorvoRiaUtils.Enumerations;

public enum UIEventId
{
  [EnumerationExtension.StringValue("OnClick")]	OnClick, 
  [EnumerationExtension.StringValue("OnPress")]	OnPress
}
