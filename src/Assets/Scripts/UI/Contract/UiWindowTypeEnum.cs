// Names of windows that WindowsManager opens.
public static class UiWindowTypeEnum
{
    public const string UIContractInfoWindow = "UIContractInfoWindow";
    public const string UIQuarterUpgradeWindow = "UIQuarterUpgradeWindow";
}
