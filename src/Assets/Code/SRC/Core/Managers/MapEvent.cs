using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

/// <summary>
/// Событие на карте над транспортом в пути: пока транспорт едет, игрок может помочь (успех) или отказаться (неудача).
/// </summary>
public class MapEvent : MonoBehaviour, ITestScriptEntity
{
    private bool m_Processed;
    private bool m_Finished;

    public event Action<MapEvent> Finished;
    public event Action<MapEvent> Processed;

    public MapEventItem ItemData { get; private set; }

    public RouteLogic Route { get; private set; }

    public bool Hold { get; set; }

    public TransportLogic Transport
    {
        get { return TransportManager.Instance.Transport.FirstOrDefault(t => t.Route == Route); }
    }

    public void Initialize(MapEventItem item, RouteLogic route)
    {
        ItemData = item;
        Route = route;
        name = "MapEvent " + item.m_itemId;
        UpdatePosition();
    }

    // событие живёт, пока по маршруту идёт контракт
    public void Tick(float deltaTime)
    {
        if (m_Processed || Hold)
        {
            return;
        }
        Contract contract = Route != null ? Route.ActiveContract : null;
        if (contract == null || contract.State != ContractState.InProgress)
        {
            Finish();
            return;
        }
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        TransportLogic transport = Transport;
        if (transport != null && transport.View != null && transport.View.Segments.Count > 0)
        {
            transform.position = transport.View.Segments[0].transform.position;
        }
        else if (Route != null)
        {
            transform.position = Route.GetPoint(0.5f, false).m_Position;
        }
    }

    public void AcceptEvent()
    {
        Process(true);
    }

    public void DiscardEvent()
    {
        Process(false);
    }

    private void Process(bool success)
    {
        if (m_Processed)
        {
            return;
        }
        m_Processed = true;
        Hold = false;
        if (Processed != null)
        {
            Processed(this);
        }
        WindowsManager.Instance.OpenWindow("UIMapEventResultWindow", new UIMapEventResultWindow.ContextData { m_MapEvent = this, m_IsSuccess = success });
    }

    // награда за помощь или потери при отказе
    public void ApplyResult(bool success)
    {
        if (m_Finished)
        {
            return;
        }
        if (success)
        {
            Pay reward = new Pay { m_GameMoney = ItemData.m_SuccessMoenyGame, m_RealMoney = ItemData.m_SuccessMoenyReal, m_Items = ItemData.m_SuccessItems };
            List<Drop> drops = Tools.CreateDropFromPay(reward, true, GameTransactionContextType.mapEvent, ItemData.m_itemId);
            if (ItemData.m_SuccessExpereince > 0)
            {
                drops.Add(new ExperienceDrop(ItemData.m_SuccessExpereince));
            }
            DropManager.Instance.EmitDrop(transform.position, drops);
        }
        else
        {
            Pay loss = new Pay { m_GameMoney = ItemData.m_FailureMoneyGame, m_RealMoney = ItemData.m_FailureMoneyReal, m_Items = ItemData.m_FailureItems };
            if (Tools.CanWithdraw(loss))
            {
                Tools.Withdraw(loss, GameTransactionContextType.mapEvent, ItemData.m_itemId);
            }
        }
        Finish();
    }

    private void Finish()
    {
        if (!m_Finished)
        {
            m_Finished = true;
            if (Finished != null)
            {
                Finished(this);
            }
        }
    }

    private void OnClick()
    {
        if (!m_Processed && !RouteManager.Instance.SelectionModeActive)
        {
            WindowsManager.Instance.OpenWindow("UIMapEventWindow", this);
        }
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
    {
        if (componentIdentifier == ComponentId.Own)
        {
            gameObject.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }
}
