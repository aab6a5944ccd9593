using System.Collections.Generic;

/// An object that StorageController stores into and restores from the profile.
public interface IStorable
{
    void Store(Dictionary<string, object> gameData);

    bool Restore(Dictionary<string, object> gameData);
}
