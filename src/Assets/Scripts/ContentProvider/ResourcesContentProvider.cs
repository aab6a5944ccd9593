/*
 * Concrete provider that serves every load from Unity's Resources folders.
 */
using UnityEngine;

public class ResourcesContentProvider : DynamicContentProvider
{
    public ResourcesContentProvider() : base()
    {
    }

    protected override Object LoadInternal(string path)
    {
        return Resources.Load(path);
    }

    protected override Object LoadInternal(string path, System.Type t)
    {
        // A null type falls back to the untyped load instead of passing null through.
        return t != null ? Resources.Load(path, t) : Resources.Load(path);
    }

    protected override AsyncOperation LoadAsyncInternal(string path)
    {
        return Resources.LoadAsync(path);
    }

    protected override Object GetAssetFromAsyncRequest(AsyncOperation op)
    {
        if (op == null || !op.isDone)
        {
            return null;
        }

        // The cast holds because LoadAsyncInternal returns a ResourceRequest.
        return (op as ResourceRequest).asset;
    }
}
