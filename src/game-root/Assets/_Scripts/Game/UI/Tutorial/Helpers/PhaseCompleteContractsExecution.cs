using System.Collections.Generic;

/// Base of the phases that finish at once the execution of running contracts (contract timers are stopped in tutorials).
public abstract class PhaseCompleteContractsExecution : TutorialPhase
{
    protected override void OnStarted()
    {
        foreach (Contract contract in GetContracts())
        {
            contract.CompleteExecution();
        }
        Complete(true);
    }

    protected abstract List<Contract> GetContracts();
}
