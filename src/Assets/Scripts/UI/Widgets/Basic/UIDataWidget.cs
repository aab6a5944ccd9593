/*
 * Base for widgets bound to one reference-type data object, with hooks for one-time setup,
 * teardown and data replacement. The Data setter runs setup on first use, then brackets each real
 * reference change with OnDataChanging and OnDataChanged. Destruction clears Data through that
 * same setter before tearing down.
 */
using UnityEngine;

public abstract class UIDataWidget<T> : UIBaseControl where T : class
{   
    private T m_Data;
    private bool m_Initialized = false;
    
    public T Data
    {
        get { return m_Data; }
        set
        {
            // Runs here as well, so setup precedes the hooks even when Data is assigned before
            // Awake.
            Initialize();
            if (m_Data != value)
            {
                OnDataChanging();
                m_Data = value;
                OnDataChanged();                    
            }
        }
    }
    
    protected virtual void Awake()
    {
        Initialize();        
    }
    
    protected virtual void OnDestroy()
    {
        Data = null;
        Deinitialize();
    }
    
    private void Initialize()
    {
        if (!m_Initialized)
        {
            m_Initialized = true;
            OnInitialize();
        }
    }
    
    private void Deinitialize()
    {
        if (m_Initialized)
        {
            m_Initialized = false;
            OnDeinitialize();            
        }
    }
    
    protected virtual void OnInitialize() { }
    protected virtual void OnDeinitialize() { }
    
    protected virtual void OnDataChanging() { }
    protected virtual void OnDataChanged() { }
}
