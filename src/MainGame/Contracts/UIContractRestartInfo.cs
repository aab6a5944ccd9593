// The part of a contract panel shown while the contract restarts: the time left and the price to speed it up.
public class UIContractRestartInfo : UIContractWorkingInfo
{
}
