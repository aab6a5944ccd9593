/*
 * Drives in-app purchases. Init creates the Android proxy, and OnInstanceStart, which needs Init
 * to have run first, subscribes to the proxy's change event and starts a loop that processes
 * transactions every 60 seconds. Each pass pulls the proxy's transactions, sends purchased ones to
 * the server for validation, finishes failed ones and skips the rest. A validation result finishes
 * the transaction and raises PurchaseCompleted or PurchaseValidationFailed. The timer pass, the
 * change handler and the validation callback share m_ProcessingTransactionIds, so a transaction is
 * not sent for validation again while its check is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BillingManager : BaseManager
{
    const float TRANSACTION_PROCESSING_INTERVAL = 60f;

    public event System.Action<BillingTransaction> PurchaseCompleted;
    public event System.Action<BillingTransaction> PurchaseFailed;
    public event System.Action<BillingTransaction> PurchaseValidationFailed;

    IBillingProxy m_Proxy;
    /// <summary>
    /// Ids of transactions being handled. A purchased transaction's id stays here from enqueueing
    /// until its validation command completes, which blocks duplicate validation requests.
    /// </summary>
    List<string> m_ProcessingTransactionIds = new List<string>();

    public static BillingManager Instance
    {
        get
        {
            return GameManager.Instance != null ?
                GameManager.Instance.GetManager<BillingManager>() : null;
        }
    }

    /// <summary>
    /// Processing stays off until the first tutorial is done or the player reaches level 4. While
    /// it is locked, transactions stay unfinished with the proxy and are picked up by the first
    /// pass after unlocking.
    /// </summary>
    public bool PurchaseProcessingUnlocked
    {
        get
        {
            return TutorialManager.Instance.IsFirstTutorialCompleted() ||
                PlayerProfileManager.Instance.PlayerLevel >= 4;
        }
    }

    public override void Init()
    {
        base.Init();

        var go = new GameObject("Billing");
        m_Proxy = go.AddComponent<BillingProxyAndroid>();
    }

    public void AddPayment(string productId)
    {
        // Without an internet connection the purchase request is dropped silently and no event is
        // raised.
        if (Drameren.Tools.CheckInternetConnection())
            m_Proxy.AddPayment(productId);
    }

    public void RequestProducts(List<string> productIds, RequestProductsCallback callback)
    {
        m_Proxy.RequestProducts(productIds, callback);
    }

    #region Game Manager state implementation

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();

        m_Proxy.TransactionsChanged += OnTransactionsChanged;

        StartCoroutine(ProcessTransactionsCoroutine());
    }

    IEnumerator ProcessTransactionsCoroutine()
    {
        while (true)
        {
            ProcessTransactions();

            yield return new WaitForSeconds(TRANSACTION_PROCESSING_INTERVAL);
        }
    }

    #endregion

    #region Transaction processing

    void OnTransactionsChanged()
    {
        ProcessTransactions();
    }

    void ProcessTransactions()
    {
        if (!PurchaseProcessingUnlocked)
            return;

        var processedTransactions = m_Proxy.GetTransactions();
        foreach (var transaction in processedTransactions)
        {
            if (!m_ProcessingTransactionIds.Contains(transaction.Id))
            {
                m_ProcessingTransactionIds.Add(transaction.Id);

                if (transaction.State == BillingTransactionState.Purchased)
                {
                    // We should validate purchased transaction on the server
                    Debug.Log("ProcessTransactions:: Validate purchased transaction " + transaction.ToString());

                    ValidateTransactionCommand command = new ValidateTransactionCommand(transaction);
                    command.Completed += OnValidationCommandCompleted;
                    ServerCommandTransport.Instance.EnqueueCommand(command);
                }
                else if (transaction.State == BillingTransactionState.Failed)
                {
                    // Mark failed transaction as complete
                    Debug.Log("ProcessTransactions:: Finish failed transaction " + transaction.ToString());

                    m_Proxy.FinishTransaction(transaction);
                    m_ProcessingTransactionIds.Remove(transaction.Id);

                    if (PurchaseFailed != null)
                        PurchaseFailed(transaction);
                }
                else
                {
                    // Other states, such as Restored or the Purchasing fallback, are neither
                    // finished nor reported. Their ids are removed, so they are examined again on
                    // the next pass.
                    Debug.Log("ProcessTransactions:: Skip transaction " + transaction.ToString());
                    m_ProcessingTransactionIds.Remove(transaction.Id);
                }
            }
        }
    }

    void OnValidationCommandCompleted(ServerCommand baseCommand)
    {
        // Unsubscribe first so this handler runs at most once per command.
        baseCommand.Completed -= OnValidationCommandCompleted;

        var command = baseCommand as ValidateTransactionCommand;
        var transaction = command.Transaction;
        var result = command.Result;

        if (result == TransactionValidationResult.Valid)
        {
            Debug.Log("TransactionValidationCompleted:: Process valid transaction " + transaction.ToString());

            m_Proxy.FinishTransaction(transaction);
            m_ProcessingTransactionIds.Remove(transaction.Id);

            if (PurchaseCompleted != null)
                PurchaseCompleted(transaction);
        }
        else if (result == TransactionValidationResult.Invalid)
        {
            Debug.Log("TransactionValidationCompleted:: Finish invalid transaction " + transaction.ToString());
            
            m_Proxy.FinishTransaction(transaction);
            m_ProcessingTransactionIds.Remove(transaction.Id);

            if (PurchaseValidationFailed != null)
                PurchaseValidationFailed(transaction);
        }
        else
        {
            // Any result other than Valid or Invalid leaves the transaction unfinished. Removing
            // its id lets the next pass send it for validation again.
            Debug.Log("TransactionValidationCompleted:: skip transaction " + transaction.ToString());
            m_ProcessingTransactionIds.Remove(transaction.Id);
        }
    }

    #endregion
}
