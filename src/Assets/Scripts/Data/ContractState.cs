/// State of a contract: Idle (offered), Executing (transport or timer running), Restarting (air contract refresh),
/// WaitingForComplete (done, reward not yet taken), WaitingForClose (reward being collected), Closed.
/// The other names are the running state under the names that other versions of the game give it.
public enum ContractState
{
	Idle,
	Executing,
	Restarting,
	WaitingForComplete,
	WaitingForClose,
	Closed,
	Created = Executing,
	WaitingForStart = Executing,
	Active = Executing,
	InProgress = Executing,
	Intransit = Executing,
	Working = Executing,
	Watching = Executing
}
