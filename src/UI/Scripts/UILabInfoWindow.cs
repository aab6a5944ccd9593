/*
 * Info window for the lab quarter. It shows a character, a build button, and the reward amount and
 * duration for the lab's startup contract and its first regular contract. Contract data comes from
 * the first QuarterItem of type Lab in ItemManager. The build button closes all windows and starts
 * the guided build of a lab quarter. It passes a callback that opens an info window with the no
 * free slots message.
 */
using UnityEngine;
using System.Linq;

public class UILabInfoWindow : UIBaseWindow
{
    public class Context
    {
        public bool m_HideBottomButton;
    }

    [SerializeField]
    private UIBaseButton m_BuildButton;

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UILabel m_AmountBig;

    [SerializeField]
    private UILabel m_AmountSmall;

    [SerializeField]
    private UILabel m_TimeBig;

    [SerializeField]
    private UILabel m_TimeSmall;

    [SerializeField]
    private Transform m_CharacterAnchor;

    [SerializeField]
    private GameObject m_BottomButton;

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        // The context is optional. Without it, the bottom button keeps its prefab state.
        Context lContext = null;
        if (context != null)
        {
            lContext = context as Context;
        }

        CharacterUtility.CreateCharacterFull(m_CharacterAnchor, 489);

        m_CloseButton.OnButtonClick += OnCloseButtonClick;
        m_BuildButton.OnButtonClick += OnBuildButtonClick;

        var quarter = PrefabData<ItemManager>.Instance
            .GetItems<QuarterItem>()
            .FirstOrDefault(x => x.m_type == QuarterItem.QuarterType.Lab);

        // With no Lab quarter, or one with no contracts, the labels keep their prefab text.
        if (quarter != null && quarter.m_contracts.Length > 0)
        {
            ContractItem contract = PrefabData<ItemManager>.Instance.GetItem(quarter.m_contracts[0]) as ContractItem;
            ContractItem startupContract = PrefabData<ItemManager>.Instance.GetItem(quarter.m_StartupContractItemId) as ContractItem;

            // Each value stays 0 when its contract or first reward is missing.
            int startupAmount = 0;
            int startupDuration = 0;

            int amount = 0;
            int duration = 0;


            if (startupContract != null)
            {
                if (startupContract.m_rewardItems.Length > 0)
                {
                    startupAmount = startupContract.m_rewardItems[0].m_Amount;
                    
                }

                // Durations are stored in seconds, and integer division drops partial hours, so
                // 5400 s shows as 1.
                startupDuration = startupContract.m_duration / 3600;
            }


            if (contract != null)
            {
                if (contract.m_rewardItems.Length > 0)
                {
                    amount = contract.m_rewardItems[0].m_Amount;
                }

                duration = contract.m_duration / 3600;
            }

            m_AmountBig.text = "+" + startupAmount.ToString();
            m_AmountSmall.text = "+" + amount.ToString();

            // The big labels describe the startup contract and the small labels the regular one,
            // for example "+50" and "/ 2" followed by the localized hour suffix.
            m_TimeBig.text = "/ " + startupDuration.ToString() + LocMan.m_Time.m_Hour;
            m_TimeSmall.text = "/ " + duration.ToString() + LocMan.m_Time.m_Hour;

            if (lContext != null)
            {
                m_BottomButton.SetActive(!lContext.m_HideBottomButton);
            }
        }
    }

    private void OnBuildButtonClick(UIBaseControl obj)
    {
        WindowsManager.Instance.CloseAllWindows();

        Guide.BuidQuarterByType(QuarterItem.QuarterType.Lab, () =>
        {
            var ctx = new UIInfoWindow.ContextData
            {
                m_Message = LocMan.GetStr("lab_info_no_free_slots")
            };

            WindowsManager.Instance.OpenWindow(
                "UIInfoWindow", ctx);
        });
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }
}
