/*
 * Shares reference-counted textures keyed by path and loads them asynchronously through a loader
 * that each subclass supplies. GetTexture hands out one AsyncTexture per path. When an entry's
 * usage count goes from 0 to 1 it is queued, and Update starts loads for queued entries that are
 * still retained and have no texture, with at most five in flight. A finished load stores the
 * texture on the entry, which raises its change event for listeners. Every three seconds Clean
 * destroys the textures of entries nobody retains and clears them, so a later Retain queues a
 * fresh load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class AsyncTextureController : MonoBehaviour
{
    /// <summary>
    /// Cap on loads still waiting for their callback; queued entries beyond it stay in the queue
    /// for a later frame.
    /// </summary>
    private const int MAX_THREADS = 5;
    private const float AUTO_CLEAN_INTERVAL = 3.0f;

    private float m_AutoCleanTimer = 0.0f;

    protected abstract void LoadTexture(string path, Action<Texture2D> callback);
    protected abstract void DestroyTexture(Texture2D texture);

    /// <summary>
    /// Every entry ever created; nothing here removes one, so a path keeps returning the same
    /// AsyncTexture.
    /// </summary>
    private List<AsyncTexture> m_Textures = new List<AsyncTexture>();
    /// <summary>
    /// Holds entries in the order they were retained from zero; an entry can appear twice if it is
    /// released and retained again before Update drains it.
    /// </summary>
    private Queue<AsyncTexture> m_DirtyTextures = new Queue<AsyncTexture>();

    private List<AsyncTexture> m_ProcessingTextures = new List<AsyncTexture>();

    
    public AsyncTexture GetTexture(string path)
    {
        return FindTexture(path) ?? CreateTexture(path);
    }

    private AsyncTexture FindTexture(string path)
    {
        for (int i = 0; i < m_Textures.Count; ++i)
        {
            if (m_Textures[i].m_Path == path)
            {
                return m_Textures[i];
            }
        }
        return null;
    }

    private AsyncTexture CreateTexture(string path)
    {
        AsyncTexture texture = new AsyncTexture(path);
        texture.OnRetain += OnTextureRetained;
        m_Textures.Add(texture);
        return texture;
    }

    /// <summary>
    /// Runs after the counter is incremented, so 1 means the first holder after zero; later retains
    /// do not queue the entry again.
    /// </summary>
    private void OnTextureRetained(AsyncTexture sender)
    {
        if (sender.m_UsageCounter == 1)
        {
            m_DirtyTextures.Enqueue(sender);
        }
    }

    public void Clean()
    {
        for (int i = 0; i < m_Textures.Count; ++i)
        {
            if (m_Textures[i].m_UsageCounter == 0 && m_Textures[i].m_Texture != null)
            {
                DestroyTexture(m_Textures[i].m_Texture);
                // Sets the field directly, so OnTextureChange is not raised here.
                m_Textures[i].m_Texture = null;
            }
        }
    }

    private void Update()
    {
        while (m_DirtyTextures.Count > 0 && m_ProcessingTextures.Count < MAX_THREADS)
        {
            AsyncTexture texture = m_DirtyTextures.Dequeue();

            // Entries released back to zero, or already holding a texture, leave the queue without
            // a load.
            bool needReload = texture.m_UsageCounter > 0 && texture.m_Texture == null;

            if (needReload)
            {
                // A second queue entry for a texture that is already loading is skipped rather
                // than loaded twice.
                bool isLoading = m_ProcessingTextures.Contains(texture);
                if (!isLoading)
                {
                    m_ProcessingTextures.Add(texture);
                    LoadTexture(texture.m_Path, delegate(Texture2D loadedTexture)
                    {
                        // A loader may call back synchronously, as the stub controllers do; the
                        // entry was added just before the call, so this removal still balances.
                        m_ProcessingTextures.Remove(texture);
                        texture.SetTexture(loadedTexture);
                    });
                }
            }
        }

        // Accumulates frame time; resetting to zero drops any overshoot past three seconds.
        m_AutoCleanTimer += Time.deltaTime;
        if (m_AutoCleanTimer >= AUTO_CLEAN_INTERVAL)
        {
            m_AutoCleanTimer = 0.0f;
            Clean();
        }
    }
}

public class AsyncTexture
{
    public string m_Path;

    public Texture2D m_Texture;
    public Texture2D Texture
    {
        get { return m_Texture; }
    }

    /// <summary>
    /// Counts Retain calls minus the Release calls that succeed; the controller reads it directly.
    /// </summary>
    public int m_UsageCounter;

    public AsyncTexture(string path)
    {
        m_Path = path;
        m_Texture = null;
        m_UsageCounter = 0;
    }

    public void Retain()
    {
        m_UsageCounter++;
        if (OnRetain != null)
        {
            OnRetain(this);
        }
    }

    /// <summary>
    /// A Release at zero only logs an error, leaving the count unchanged and raising no event.
    /// </summary>
    public void Release()
    {
        if (m_UsageCounter > 0)
        {
            m_UsageCounter--;
            if (OnRelease != null)
            {
                OnRelease(this);
            }
        }
        else
        {
            Debug.LogError("Async texture usage counter is zero: " + m_Path);
        }
    }

    public void SetTexture(Texture2D value)
    {
        // Setting the value already held raises no event.
        if (m_Texture != value)
        {
            m_Texture = value;
            if (OnTextureChange != null)
            {
                OnTextureChange(this);
            }
        }
    }

    public event Action<AsyncTexture> OnTextureChange;
    public event Action<AsyncTexture> OnRetain;
    public event Action<AsyncTexture> OnRelease;
}
