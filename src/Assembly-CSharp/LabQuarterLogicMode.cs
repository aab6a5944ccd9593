public enum LabQuarterLogicMode
{
  Regular,
  Startup,
  Premium
}
