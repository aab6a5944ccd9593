/*
 * Runs one action after a short frame delay, using a singleton component that is created on first
 * access and whose LateUpdate counts frames down.
 */
using System;
using UnityEngine;

public class DelayedActionController : MonoBehaviour
{
    #region variables

    private static DelayedActionController m_Controller = null;
    private int m_Count;
    private Action m_Action;

    #endregion variables

    #region public properties

    public static DelayedActionController Instance
    {
        get 
        {
            if(m_Controller == null)
            {
                var gameObject = new GameObject("DelayedActionController");
                m_Controller = gameObject.AddComponent<DelayedActionController>();
            }
            return m_Controller;
        }
    }

    #endregion public properties

    #region public methods

    /// <summary>
    /// set action to execute in UpdateLater
    /// </summary>
    /// <param name="action">delegate method</param>
	public void SetDelayedAction (Action action)
	{
		// LateUpdate skips five calls and runs the action on the sixth; each call restarts the
		// wait, a new action replaces a pending one, and a null action keeps the pending one.
		m_Count = 5; 
        if(action != null)
		{
			m_Action = action;
		}

		enabled = true;
	}

	#endregion public methods

    #region MonoBehaviour

	private void LateUpdate ()
	{
		if (m_Count > 0)
        {
			m_Count --;
			return;
		}
        if(m_Action != null)
        {
            m_Action.Invoke ();
            m_Action=null;
        }

        // The component disables itself so LateUpdate stops running until the next
        // SetDelayedAction.
        enabled = false;
	}

    #endregion MonoBehaviour
}
