using System.Collections.Generic;

/// Reads and writes a data tree to a file.
public interface IStorage
{
    void Store(string filename, Dictionary<string, object> data);

    Dictionary<string, object> Restore(string filename);
}
