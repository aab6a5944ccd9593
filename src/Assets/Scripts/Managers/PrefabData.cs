/*
 * Lazily loads and caches one instance of each manager type T, taken from a prefab under a fixed
 * folder named after the type. The first successful access runs Init, and later accesses return
 * the cached component.
 */
using UnityEngine;

/// <summary>
/// Single objects managers[can setup from unity inspector]
/// </summary>
/// <typeparam name="T">Type of manager</typeparam>
public abstract class PrefabData<T> : MonoBehaviour where T : PrefabData<T>, new()
{
	public const string MANAGERS_PATH = "Prefabs/Data/";

    /// <summary>
    /// Shared by every caller of Instance for this T; it stays null until a load finds the
    /// component.
    /// </summary>
    private static T m_pInternal;

    /// <summary>
    /// Get manager
    /// </summary>
    public static T Instance
    {
        get
        {
            if (m_pInternal == null)
            {
                string tName = typeof(T).Name;
                

			    // The path is the folder plus the type name, so a subclass named X loads
			    // "Prefabs/Data/X".
			    m_pInternal = ((GameObject)DynamicContentProvider.Load(MANAGERS_PATH + tName,typeof(T))).GetComponent<T>();              

                // On failure nothing is cached, so each later access repeats the load and logs the
                // error again.
                if (m_pInternal == null)
                {
                    Debug.LogError("ManagerData not found: " + tName);                    
                }
                else
                {
                    // Runs once, on the first successful load, before the instance is returned to
                    // any caller.
                    m_pInternal.Init();
                }                                
            }
            return m_pInternal;
        }
    }

    protected virtual void Init()
    {

    }
}
