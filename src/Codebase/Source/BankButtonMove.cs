/*
 * Moves and recolors a set of button objects between two configured local positions. moveButtonUp
 * and moveButtonDown each set the target position and color, fade every object in tweenTarget to
 * that color over 0.15 seconds, then start a 0.5-second local move toward the target.
 */
using DG.Tweening;
using UnityEngine;

public class BankButtonMove : MonoBehaviour 
{
    public GameObject[] tweenTarget;

    Tweener m_tween;
    
    [SerializeField]
    Vector3 UpPos = Vector3.zero;
    [SerializeField]
    Vector3 DownPos = Vector3.zero;

    [SerializeField]
    Color defaultColor = Color.white;
    [SerializeField]
    Color disabledColor = Color.gray;

    Color targetColor = Color.white;

    Vector3 target = Vector3.zero;
    
    public void moveButtonUp ()
    {
        target = UpPos;
        targetColor = defaultColor;
        base.enabled = true;
        foreach (var go in tweenTarget)
        {
            TweenColor.Begin(go, 0.15f, targetColor);
        }

        MoveTO();

    }
    
    public void moveButtonDown ()
    {
        target = DownPos;
        targetColor = disabledColor;
        base.enabled = true;
        foreach (var go in tweenTarget)
        {
            TweenColor.Begin(go, 0.15f, targetColor);
        }


        MoveTO();
    }

    /// <summary>
    /// Any running move tween is killed first, so a quick up/down toggle never leaves two tweens
    /// fighting over the same position.
    /// </summary>
    private void MoveTO()
    {
        if (m_tween != null)
            m_tween.Kill();

        m_tween = this.SavedDOLocalMove(target, 0.5f);
    }

}
