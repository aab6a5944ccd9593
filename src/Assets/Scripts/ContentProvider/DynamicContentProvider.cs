/*
 * Abstract asset loader installed as a persistent singleton. The static Load methods forward to
 * the synchronous LoadInternal overrides of Instance, and LoadAsync queues requests that
 * LateUpdate runs one after another. A request moves from m_PendingAsyncOperations to
 * m_RunningAsyncOperations when it starts. It leaves when its operation finishes and either its
 * callback runs or, if it was canceled, its asset is unloaded. CancelLoadAsync finds a request in
 * either list by its GUID string. In the editor during play with no Instance, loads fall back to
 * AsyncTaskManager and Resources.Load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class DynamicContentProvider : MonoBehaviour
{
    /// <summary>
    /// Tracks one async request. Operation is set only when LateUpdate starts the request, and
    /// MarkedAsCanceled suppresses the callback of a request that is already running.
    /// </summary>
    private class AsyncLoadingDescriptor
    {
        public AsyncLoadingDescriptor(string requestId, string assetPath, System.Action<Object> callback)
        {
            RequestId = requestId;
            AssetPath = assetPath;
            Callback = callback;
        }

        public string RequestId { get; private set; }
        public string AssetPath { get; private set; }
        public System.Action<Object> Callback { get; private set; }
        public AsyncOperation Operation { get; set; }
        public bool MarkedAsCanceled { get; set; }
    }

    /// <summary>
    /// Set after starting an operation so the next LateUpdate returns early, giving the new
    /// operation a frame before its isDone is checked.
    /// </summary>
    bool m_AsyncLoadingDelayFlag;

    protected abstract Object LoadInternal(string path);
    protected abstract Object LoadInternal(string path, System.Type t);
    protected abstract AsyncOperation LoadAsyncInternal(string path);
    protected abstract Object GetAssetFromAsyncRequest(AsyncOperation op);
    public static DynamicContentProvider Instance { get; private set; }
    public static bool Initialized { get; protected set; }

    readonly List<AsyncLoadingDescriptor> m_RunningAsyncOperations = new List<AsyncLoadingDescriptor>();
    readonly List<AsyncLoadingDescriptor> m_PendingAsyncOperations = new List<AsyncLoadingDescriptor>();

    protected virtual void Awake()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // The last provider to wake becomes Instance. It survives scene loads and reports
        // Initialized only after Initialize runs.
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Initialized = false;
    }

    public virtual IEnumerator Initialize()
    {
        Initialized = true;
        yield break;
    }

    public virtual void Reinitialize() { }

    void LateUpdate()
    {
        if (m_AsyncLoadingDelayFlag)
        {
            m_AsyncLoadingDelayFlag = false;
            return;
        }

        // Only the head of the running list is polled, and a pending request starts only when that
        // list is empty, so loads run one after another.
        if (m_RunningAsyncOperations.Any())
        {
            AsyncLoadingDescriptor loadingDescriptor = m_RunningAsyncOperations[0];
            if (loadingDescriptor.Operation.isDone)
            {
                Object asset = GetAssetFromAsyncRequest(loadingDescriptor.Operation);
                if (loadingDescriptor.MarkedAsCanceled)
                {
                    // Resources.UnloadAsset cannot unload GameObjects or components, so canceled
                    // prefab loads are simply dropped.
                    if (!(asset is GameObject) && !(asset is Component))
                    {
                        Resources.UnloadAsset(asset);
                    }
                }
                else
                {
                    loadingDescriptor.Callback.Invoke(asset);
                }

                m_RunningAsyncOperations.Remove(loadingDescriptor);
            }
        }
        else if (m_PendingAsyncOperations.Any())
        {
            AsyncLoadingDescriptor loadingDescriptor = m_PendingAsyncOperations[0];
            AsyncOperation op = LoadAsyncInternal(loadingDescriptor.AssetPath);
            loadingDescriptor.Operation = op;
            m_RunningAsyncOperations.Add(loadingDescriptor);
            m_PendingAsyncOperations.Remove(loadingDescriptor);

            // Trace: frame N starts the load and sets the flag, frame N+1 clears the flag and
            // returns, and frame N+2 is the first to check isDone.
            m_AsyncLoadingDelayFlag = true;
        }
    }

    protected virtual T LoadInternal<T>(string path) where T : Object
    {
        // Goes through the static Load, so it uses the typed LoadInternal of the current Instance,
        // which need not be this object.
        return Load(path, typeof(T)) as T;
    }

    public static Object Load(string path)
    {
        return Instance.LoadInternal(path);
    }

    public static Object Load(string path, System.Type t)
    {
        return Instance.LoadInternal(path, t);
    }

    public static T Load<T>(string path) where T: Object
    {
        return Instance.LoadInternal<T>(path);
    }

    /// <summary>
    /// Loads asset asynchrnously
    /// </summary>
    /// <param name="path">Resource path</param>
    /// <param name="callback">Callback to call on completion</param>
    /// <returns>Load request identifier</returns>
    public static string LoadAsync(string path, System.Action<Object> callback)
    {
        string requestId = System.Guid.NewGuid().ToString();
        if (Application.isEditor && Application.isPlaying && Instance == null)
        {
            // In this fallback the load runs synchronously inside the task, which is registered
            // under the same request id so CancelLoadAsync can remove it.
            AsyncTaskManager.Instance.AddTask(() => callback.Invoke(Resources.Load(path)), requestId);
        }
        else
        {
            Instance.m_PendingAsyncOperations.Add(new AsyncLoadingDescriptor(requestId, path, callback));
        }

        return requestId;
    }

    /// <summary>
    /// Cancel async loading request.
    /// </summary>
    /// <param name="requestId">Load request identifier</param>
    /// <param name="unloadIfAlreadyLoaded">If set to <c>true</c> downloaded asset will be unloaded</param>
    public static void CancelLoadAsync(string requestId, bool unloadIfAlreadyLoaded = true)
    {
        if (Application.isEditor && Application.isPlaying && Instance == null)
        {
            AsyncTaskManager.Instance.RemoveTask(requestId);
        }
        else
        {
            // Canceling a pending request removes it, so its load never starts and its callback
            // never runs.
            AsyncLoadingDescriptor loadingDescriptor = Instance.m_PendingAsyncOperations.FirstOrDefault(r => r.RequestId == requestId);
            if (loadingDescriptor != null)
            {
                Instance.m_PendingAsyncOperations.Remove(loadingDescriptor);
            }

            loadingDescriptor = Instance.m_RunningAsyncOperations.FirstOrDefault(r => r.RequestId == requestId);
            if (loadingDescriptor != null)
            {
                // With unloading, the request stays until its load finishes and the asset is
                // discarded. Without it, the request is dropped now, its result is ignored and the
                // next pending load can start.
                if (unloadIfAlreadyLoaded)
                {
                    loadingDescriptor.MarkedAsCanceled = true;
                }
                else
                {
                    Instance.m_RunningAsyncOperations.Remove(loadingDescriptor);
                }
            }
        }
    }
}
