/*
 * Tracks the mines of one group by id and keeps a single active mine. When the active mine reaches
 * Activated, or when there is none, UnlockNextMine picks the successor. It prefers any mine that
 * is not Locked. Otherwise it draws from a shuffled activation queue of all mines and unlocks that
 * mine. The group listens to the active mine's state changes to trigger this, and it persists the
 * queue and the active mine id.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public sealed class MineGroupLogic : IStorable
{
    private MineLogic m_ActiveMine;

    private Dictionary<int, MineLogic> m_Mines = new Dictionary<int, MineLogic>();
    private List<MineLogic> m_MineActivationQueue = new List<MineLogic>();

    /// <summary>
    /// Prebuild settings come from the mine container's group with the same id, and default to
    /// false and level 0 when no such group exists.
    /// </summary>
    public MineGroupLogic(int id)
    {
        Id = id;

        var mineGroup = GameManager.Instance.m_mineContainer.GetMineGroup(Id);
        if (mineGroup != null)
        {
            PrebuildFlag = mineGroup.IsPrebuilded;
            PrebuildUpgradeLevel = mineGroup.m_UpgradeLevel;
        }
        else
        {
            PrebuildFlag = false;
            PrebuildUpgradeLevel = 0;
        }
    }

    public int Id { get; private set; }

    public IEnumerable<MineLogic> Mines
    {
        get { return m_Mines.Values; }
    }

    /// <summary>
    /// Moves the state-change subscription from the old mine to the new one, so only the current
    /// active mine can drive UnlockNextMine.
    /// </summary>
    public MineLogic ActiveMine 
    { 
        get
        {
            return m_ActiveMine;
        }
        private set
        {
            if (m_ActiveMine != value)
            {
                if (m_ActiveMine != null)
                {
                    m_ActiveMine.OnStateChange -= OnActiveMineStateChanged;
                }

                m_ActiveMine = value;

                if (m_ActiveMine != null)
                {
                    m_ActiveMine.OnStateChange += OnActiveMineStateChanged;
                }
            }
        }
    }
    public int PrebuildUpgradeLevel { get; private set; }

    public bool PrebuildFlag { get; private set; }

    private void OnActiveMineStateChanged(MineLogic mine, MineState state)
    {
        UnlockNextMine();
    }

    /// <summary>
    /// Dictionary.Add throws if a mine with the same id is already registered.
    /// </summary>
    public void RegisterMine(MineLogic mine)
    {
        m_Mines.Add(mine.Id, mine);
    }

    public MineLogic GetMine(int id)
    {
        MineLogic mine;

        return m_Mines.TryGetValue(id, out mine) ? mine : null;
    }

    /// <summary>
    /// Does nothing while an active mine exists and is not yet Activated.
    /// </summary>
    public void UnlockNextMine()
    {
        if (ActiveMine == null || ActiveMine.State == MineState.Activated)
        {
            if (ActiveMine != null)
            {
                FacebookMineAdminManager.Instance.ReleaseMine(ActiveMine.Id);
            }

            if (Mines.Any(arg => arg.State != MineState.Locked))
            {
                ActiveMine = Mines.FirstOrDefault(arg => arg.State != MineState.Locked);
            }
            else
            {
                // The queue is refilled only when empty. If the shuffle puts the current mine
                // first, it is swapped with the last entry so the same mine is not picked twice in
                // a row. Example: [A, B, C] with A active becomes [C, B, A].
                if (m_MineActivationQueue.Count == 0)
                {
                    m_MineActivationQueue.AddRange(Mines);
                    m_MineActivationQueue.Shuffle();

                    if (ActiveMine != null && m_MineActivationQueue.Count>1 && m_MineActivationQueue[0] == ActiveMine)
                    {
                        var tmp = m_MineActivationQueue[0];
                        m_MineActivationQueue[0] = m_MineActivationQueue[m_MineActivationQueue.Count - 1];
                        m_MineActivationQueue[m_MineActivationQueue.Count - 1] = tmp;
                    }
                }

                ActiveMine = m_MineActivationQueue.FirstOrDefault();
                ActiveMine.Unlock();
            }    

            // The chosen mine is removed from the queue; removing a mine that is not in the queue
            // changes nothing.
            m_MineActivationQueue.Remove(ActiveMine);
        }
    }

    #region IStorable

    public void Store(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            return;
        }

        var activationQueue = new List<int>();

        foreach(var e in m_MineActivationQueue)
        {
            activationQueue.Add(e.Id);
        }

        gameData["id"] = Id;
        gameData["activation_queue"] = activationQueue;
        // int.MinValue marks "no active mine"; Restore passes it to GetMine, which finds no mine
        // for it.
        gameData["active_mine_id"] = ActiveMine == null ? int.MinValue : ActiveMine.Id;
    }

    /// <summary>
    /// Null data is treated as empty, leaving an empty queue and no active mine. Queue ids that
    /// match no registered mine are skipped. On any exception the queue is cleared and a fresh mine
    /// is chosen. The method always returns true.
    /// </summary>
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
           gameData = new Dictionary<string, object>();
        }

        try
        {
            m_MineActivationQueue.Clear();

            foreach (var i in gameData.GetList("activation_queue"))
            {
                var mine = GetMine(System.Convert.ToInt32(i));

                if (mine != null)
                {
                    m_MineActivationQueue.Add(mine);
                }
            }

            ActiveMine = GetMine(gameData.GetInt("active_mine_id", int.MinValue));
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);

            m_MineActivationQueue.Clear();
            UnlockNextMine();
        }

        return true;
    }

    #endregion

    public void EDITOR_UnlockNextMine()
    {
        UnlockNextMine();
    }
}
