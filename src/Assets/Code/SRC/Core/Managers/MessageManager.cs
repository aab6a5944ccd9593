/*
 * Shows queued push messages one at a time in a single on-screen item, and only while the
 * settings, camera mode and open windows allow it. Init builds a panel under "TopHudLayer" and
 * instantiates the message item into it. OnInstanceStart then subscribes to item, window, settings
 * and camera events, so it needs Init to have run first. Every attempt to show a message goes
 * through ShowNextMessage's gates. A shown message leaves the queue and is hidden after
 * AUTOHIDE_DELAY. Its hide animation completing triggers the next show, chaining through the queue
 * until it is empty.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;


public class MessageManager : BaseManager
{
    #region CONSTS
    /// <summary>
    /// Seconds a shown message stays up before AutohideCoroutine hides it.
    /// </summary>
    const float AUTOHIDE_DELAY = 3.0f;
    #endregion

    public static MessageManager Instance
    {
        get
        {
            return (GameManager.Instance ? GameManager.Instance.GetManager<MessageManager>() : null);
        }
    }


    /// <summary>
    /// Pausing only blocks showing and keeps the queue. Disabling also clears the queue and makes
    /// EnqueueMessage reject new messages. EnableMessages clears both flags.
    /// </summary>
    private bool m_Pause = false;
    private UIMessageItem m_MessageItem;
    /// <summary>
    /// The queue is first-in first-out and holds at most one message per m_itemID. 32 is only the
    /// initial capacity.
    /// </summary>
    List<PushMessage> m_MessageQueue = new List<PushMessage>(32);
    bool m_Enabled = true;


    #region VIRTUAL
    public override void Init()
    {
        base.Init();

        GameObject topHudLayer = GameObject.Find("TopHudLayer");
        GameObject messagePanelGameObject = new GameObject("MessagePanel");
        GameObject messageItemPrefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/MessageItem") as GameObject;
        messagePanelGameObject.layer = messageItemPrefab.layer;
        messagePanelGameObject.transform.parent = topHudLayer.transform;
        messagePanelGameObject.transform.localScale = Vector3.one;
        // The position is set after parenting, so it is relative to TopHudLayer.
        messagePanelGameObject.transform.localPosition = new Vector3(0, -1600, -300);

        messagePanelGameObject.AddComponent<UIPanel>();

        GameObject messageItem = Drameren.Tools.Instantiate(messageItemPrefab, messagePanelGameObject);
        this.m_MessageItem = messageItem.GetComponent<UIMessageItem>();
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        // Hide completion drives the queue: each hidden message lets the next one show.
        this.m_MessageItem.HideAnimationComplete += this.OnMessageHideAnimationCompleted;
        WindowsManager.Instance.OnLastWindowDestroy += this.OnLastWindowDestroyed;
        WindowsManager.Instance.OnWindowCreate += this.OnWindowOpened;
        GameSettingsManager.Instance.MessagesSettingChange += this.OnGameMessageSettingsChanged;
        GameManager.Instance.OnMainCameraModeChange += this.OnMainCameraModeChanged;
    }
    #endregion


    #region INTERNAL EVENTS HANDLERS
    public void EnableMessages()
	{
        this.m_Pause = false;
        this.m_Enabled = true;
        ShowNextMessage();
	}

    public void PauseMessages()
    {
        this.m_Pause = true;
        // The queue is kept, so EnableMessages resumes from the same message.
        HideMessage();
    }

	public void DisableMessages()
	{
        this.m_Enabled = false;
        this.m_MessageQueue.Clear();
        HideMessage();
	}


    private void OnGameMessageSettingsChanged(bool messageEnabled)
    {
		if (messageEnabled)
        {
            // Turning the setting on only retries showing. The queue was cleared when the setting
            // went off, and EnqueueMessage rejects messages while it is off.
            ShowNextMessage();
        }
		else
		{
            this.m_MessageQueue.Clear();
            HideMessage();
		}
	}


    private void OnMainCameraModeChanged(MainCameraMode mode)
    {
        if (mode == MainCameraMode.Map)
        {
            ShowNextMessage();
        }
        else
        {
            HideMessage();
        }
    }


    void OnLastWindowDestroyed(UIBaseWindow window)
    {
        ShowNextMessage();
    }


    void OnWindowOpened(UIBaseWindow window)
    {
        HideMessage();
    }


    void OnMessageHideAnimationCompleted(UIMessageItem sender)
    {
        ShowNextMessage();
    }
    #endregion


    #region PUBLIC API
    public void EnqueueMessage(PushMessage message)
    {
        // Unity's bool conversion is false once this component is destroyed, so late callers are
        // ignored.
        if (!this)
        {
            return;
        }

        if (!GameSettingsManager.Instance.ShowMessages)
        {
            return;
        }

        if (!this.m_Enabled)
        {
            return;
        }

        // A newer message for the same item replaces the older one and moves to the back of the
        // queue. For example, with a queue of A(5), B(7), enqueuing C(5) gives B, C.
        PushMessage old = this.m_MessageQueue.Find(x => x.m_itemID == message.m_itemID);
        if (old != null)
        {
            this.m_MessageQueue.Remove(old);
        }

        this.m_MessageQueue.Add(message);
        this.ShowNextMessage();
    }

    public void DiscardMessage(int contextItemId)
    {
        // A queued message is removed first. The displayed message is hidden only when no queued
        // message matches.
        PushMessage pushMessage = this.m_MessageQueue.Find(x => x.m_itemID == contextItemId);
        if (pushMessage != null)
        {
            this.m_MessageQueue.Remove(pushMessage);
        }
        else if (this.m_MessageItem != null
            && this.m_MessageItem.DisplayingPushMessage != null
            && this.m_MessageItem.DisplayingPushMessage.m_itemID == contextItemId)
        {
            HideMessage();
        }
    }
    #endregion


    #region INTERNAL LOGIC
    private void ShowNextMessage()
    {
        if (!this)
        {
            return;
        }

        if (!GameSettingsManager.Instance.ShowMessages)
        {
            return;
        }

        if (!this.m_Enabled)
        {
            return;
        }

        // Each blocked case is retried later by the matching event handler: camera mode, last
        // window closed, settings or enable.
        if (GameManager.Instance.MainCameraMode != MainCameraMode.Map)
        {
            return;
        }

        if (WindowsManager.Instance.ActiveWindow != null)
        {
            return;
        }

        if (this.m_MessageQueue.Count == 0)
        {
            return;
        }

        if (this.m_MessageItem == null)
        {
            return;
        }

        if (this.m_Pause)
        {
            return;
        }

        // If Show returns false, the message stays at the front of the queue for the next trigger.
        if (this.m_MessageItem.Show(this.m_MessageQueue[0]))
        {
            this.m_MessageQueue.RemoveAt(0);
            // This cancels the previous autohide timer so the new message gets the full delay. It
            // also stops any other coroutine running on this component.
            StopAllCoroutines();
            StartCoroutine(AutohideCoroutine(AUTOHIDE_DELAY));
        }
    }


    private void HideMessage()
    {
        if (this && this.m_MessageItem)
        {
            this.m_MessageItem.Hide();
        }
    }


    private IEnumerator AutohideCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        HideMessage();
    }
    #endregion
}
