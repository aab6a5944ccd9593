/*
 * A script step that clicks an active contract. The contract is either the active mine of a mine
 * group or a transport whose contract has the given item id.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ClickOnActiveContract : Drameren.AutoTests.AbstractScriptStep
{
    /// <summary>
    /// Treated as a mine group id when m_IsMine is true, otherwise as a contract item id.
    /// </summary>
    private int m_ActiveContractId;
    private bool m_IsMine;

    public ClickOnActiveContract(int contractId, bool isMine = false)
    {
        m_ActiveContractId = contractId;
        m_IsMine = isMine;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        ITestScriptEntity transport;
        if (m_IsMine)
        {
            transport = MineManager.Instance.GetMineGroup(m_ActiveContractId).ActiveMine;
        }
        else
        {
            // The first transport whose contract item id matches is used.
            transport = TransportManager.Instance.Transport.FirstOrDefault(transportLogic => transportLogic.Contract.ItemData.m_itemId == m_ActiveContractId);
        }

        if (transport != null)
        {
            // Mines take the click on EntityActiveContent and transports on Own; CallEvent's
            // result is ignored.
            transport.CallEvent(m_IsMine ? ComponentId.EntityActiveContent : ComponentId.Own, UIEventId.OnClick);
            IsSucceeded = true;
        }
        else
        {
            IsSucceeded = false;
            FailMessage = string.Format("Cant find active contract {0}", m_ActiveContractId);
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickOnActiveContract]");
    }
}
