using System.Collections.Generic;

/// <summary>The condition of a location without one: it never ends the location; the location's time does.</summary>
public class LocationVictoryConditionStub : LocationVictoryCondition
{
    public override int PlayerValue
    { get { return 0; } }

    public override bool CheckCompletion()
    {
        return false;
    }

    public override LocationVictoryCompletionResult GetCompletionResult()
    {
        return LocationVictoryCompletionResult.Victory;
    }

    public override Dictionary<string, object> Store()
    {
        return new Dictionary<string, object>();
    }

    public override bool Restore(Dictionary<string, object> data)
    {
        return true;
    }

    public override LocationVictoryConditionInfo GetInfo()
    {
        return new LocationVictoryConditionInfo();
    }
}
