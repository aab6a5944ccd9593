/*
 * Shows a text popup that stays fully visible for three seconds, then fades out over one second
 * and deactivates itself. A static reference keeps at most one popup showing, because initialising
 * another instance tells the previous one to fade out. Each instance keeps its running fade in a
 * tween field, and that fade is finished or killed before a new one starts.
 */
using UnityEngine;
using DG.Tweening;

public class UIResourceInfo : MonoBehaviour
{
    public UILabel label;
    public UIPanel container;

    private Tweener tween;
    /// <summary>
    /// Holds the instance most recently shown through Init(string). It is replaced there only after
    /// the old instance has been told to Hide.
    /// </summary>
    public static UIResourceInfo ResourceInfo = null;

    public UIResizer[] resizers;

    public void Init(int ItemID)
    {
        // An unknown id shows nothing; only a found item has its localized name displayed.
        BaseItem item=PrefabData<ItemManager>.Instance.GetItem(ItemID);
        if (item != null)
        {
            Init(LocMan.GetStr(item.m_itemNameKey));
        }
    }

    public void Hide()
    {
        if (tween != null)
        {
            tween.Kill();
        }
        tween = DOTween.To(() => container.alpha, 
            (x) => 
            {
                if (container != null)
                {
                    container.alpha = x;
                }
            }, 0, 0.5f).
            OnComplete(()=> 
            {
                if (this != null && this.gameObject != null)
                {
                    this.gameObject.SetActive(false); 
                }
            });
    }

    public void Init(string text)
    {
        if (ResourceInfo != this)
        {
            if (ResourceInfo != null)
            {
                ResourceInfo.Hide();
            }
            ResourceInfo = this;
        }
        if (tween != null)
        {
            tween.Complete();
            tween.Kill();
        }
        label.text = text;
        
        if (resizers.Length > 0)
        {
            foreach (UIResizer resizer in resizers)
            {
                resizer.UpdateSize();
            }
        }
        container.alpha = 1;
        gameObject.SetActive(true);
        tween = DOTween.To(() => container.alpha, (x) => container.alpha = x, 0, 1).SetDelay(3).OnComplete(() => {
            if (this != null && this.gameObject != null)
            {
                this.gameObject.SetActive(false); 
            }
        });
    }

    private void Start()
    {
        container.alpha = 0;
        gameObject.SetActive(false);
    }
}
