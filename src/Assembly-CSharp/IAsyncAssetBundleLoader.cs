/*
 * Contract for an asset bundle load in progress: it exposes the path, completion, progress, loaded
 * bundle and error text, and it can be disposed.
 */
using UnityEngine;
using System;

namespace TransportEmpire.AssetBundlesContentProvider
{
    public interface IAsyncAssetBundleLoader : IDisposable
    {
        string Path { get;}
        bool IsDone { get; }
        float Progress { get; }
        AssetBundle AssetBundle { get; }
        string Error { get; }
    }
}
