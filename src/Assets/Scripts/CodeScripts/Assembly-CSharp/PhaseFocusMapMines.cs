/*
 * Tutorial phase that draws a downward arrow on the active mine of each given group and focuses
 * the map camera on their mean shield position. It completes on the first press of a size-10
 * tutorial button that has no parent and uses the interface camera. OnStarted subscribes to that
 * button's click event, and if no mines are found it completes with false. OnCompleted
 * unsubscribes and hides the button and all arrows.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhaseFocusMapMines : TutorialPhase
{
    public PhaseFocusMapMines(params int[] mineGroupIds)
    {
        m_MineGroupIds = mineGroupIds;
    }

    protected override void OnStarted()
    {
        GUIManager.Instance.TutorialButton.ButtonClicked += OnTutorialButtonClicked;
        // The button is shown before the mines are looked up, so it is displayed even when no mine
        // is found.
        GUIManager.Instance.TutorialButton.Show(null, GUIManager.Instance.m_InterfaceCamera, 10.0f);

        var mines = FindMines();
        if (mines.Count > 0)
        {
            Vector3 centerPosition = Vector3.zero;
            foreach (MineLogic mine in mines)
            {
                MineMapSprite mineSprite = mine.GetComponent<MineMapSprite> ();
                if (mineSprite != null)
                {
                    Transform parent = mineSprite.ShieldPosition;
                    Camera camera = GameManager.Instance.m_MapCamera.m_CameraComponent;

                    GUIManager.Instance.TutorialArrow.Show(parent, camera, mine, TutorialArrowStyle.Down, new Vector2(0, 0.04f));

                    centerPosition += parent.position;
                }
            }

            GameManager.Instance.m_MapCamera.StartFocusing(centerPosition / mines.Count);
        }
        else
        {
            Complete(false);
        }
    }

    protected override void OnCompleted()
    {
        GUIManager.Instance.TutorialButton.ButtonClicked -= OnTutorialButtonClicked;
        GUIManager.Instance.TutorialButton.Hide();
        GUIManager.Instance.TutorialArrow.Hide();
    }

    /// <summary>
    /// Any press completes the phase with true, whatever the user data; the method is virtual so a
    /// subclass can override this.
    /// </summary>
    protected virtual void OnTutorialButtonClicked(object userdata)
    {
        Complete(true);
    }

    private HashSet<MineLogic> FindMines()
    {
        // The HashSet keeps each mine once even when several group ids share the same active mine.
        var result = new HashSet<MineLogic>();
        foreach (int id in m_MineGroupIds)
        {
            MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(id);
            if (mineGroup != null && mineGroup.ActiveMine != null)
            {
                result.Add(mineGroup.ActiveMine);
            }
        }

        return result;
    }

    private int[] m_MineGroupIds;
}
