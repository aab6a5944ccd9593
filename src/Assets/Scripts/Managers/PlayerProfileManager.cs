using System;
using System.Collections.Generic;
using System.Linq;

/// The player's money (silver = game money, gold = real money, of which the purchased part),
/// experience and level, ids and cheat/ban state.
public class PlayerProfileManager : BaseManager, IStorable
{
    public enum CheaterStatus
    {
        None,
        Cheater,
        NeedStopBan
    }

    private const string KEY_PLAYER_DATA = "player_data";

    /// Levels ordered by experience; a level is reached when the experience reaches its m_experience.
    public List<PlayerLevelData> m_Levels = new List<PlayerLevelData>();
    public int m_StartMoneyGame;
    public int m_StartMoneyReal;

    public event Action OnUpdateMoney;
    public event Action<int> OnSilverChange;
    public event Action<int> OnGoldChange;
    public event Action<int> OnPurchasedGoldChange;
    public event Action<int> OnLevelUp;
    public event Action OnLevelChange;

    public static PlayerProfileManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<PlayerProfileManager>() : null; }
    }

    public int MoneyGame { get; private set; }
    public int MoneyReal { get; private set; }
    public int PurchasedMoneyReal { get; private set; }
    public int Experience { get; private set; }
    public int PlayerLevel { get; private set; }

    public string UserId { get; private set; }
    public string SharedUserId { get; private set; }
    public string UserFacebookId { get; private set; }
    public string UserName { get; private set; }

    public CheaterStatus CheaterState { get; set; }

    public PlayerBanInfo BanInfo { get; private set; }

    public PlayerLevelData NextPlayerLevelData
    {
        get { return FindPlayerLevelDataForLevel(PlayerLevel + 1); }
    }

    public bool ControlCenterBuilded
    {
        get
        {
            return CityScreenManager.Instance.GetAllQuarterList(QuarterItem.QuarterType.ControlCenter)
                .Any(q => q.State == QuarterState.Working || q.State == QuarterState.Upgrading);
        }
    }

    public override void Init()
    {
        base.Init();
        BanInfo = new PlayerBanInfo(null);
        m_Levels = m_Levels.OrderBy(l => l.m_experience).ToList();
        Restore(new Dictionary<string, object>());
    }

    public PlayerLevelData FindPlayerLevelDataForLevel(int level)
    {
        return m_Levels.FirstOrDefault(l => l.m_level == level);
    }

    public PlayerLevelData FindPlayerLevelDataForExp(int experience)
    {
        return m_Levels.LastOrDefault(l => l.m_experience <= experience);
    }

    public void AddMoney(int moneyGame, int moneyReal, int purchasedMoneyReal = 0)
    {
        ChangeMoney(moneyGame, moneyReal, purchasedMoneyReal);
    }

    public void AddPurchasedRealMoney(int amount)
    {
        ChangeMoney(0, 0, amount);
    }

    /// Spends money; gold that was not purchased goes first.
    public void SpendMoney(int moneyGame, int moneyReal)
    {
        int freeReal = Math.Max(0, MoneyReal - PurchasedMoneyReal);
        ChangeMoney(-moneyGame, -moneyReal, -Math.Min(PurchasedMoneyReal, Math.Max(0, moneyReal - freeReal)));
    }

    private void ChangeMoney(int moneyGame, int moneyReal, int purchasedMoneyReal)
    {
        MoneyGame = Math.Max(0, MoneyGame + moneyGame);
        MoneyReal = Math.Max(0, MoneyReal + moneyReal);
        PurchasedMoneyReal = Math.Max(0, PurchasedMoneyReal + purchasedMoneyReal);
        if (moneyGame != 0 && OnSilverChange != null)
        {
            OnSilverChange(moneyGame);
        }
        if (moneyReal != 0 && OnGoldChange != null)
        {
            OnGoldChange(moneyReal);
        }
        if (purchasedMoneyReal != 0 && OnPurchasedGoldChange != null)
        {
            OnPurchasedGoldChange(purchasedMoneyReal);
        }
        if (OnUpdateMoney != null)
        {
            OnUpdateMoney();
        }
        GameManager.Instance.Store();
    }

    /// Adds experience and raises the level for every level threshold it passes.
    public void AddExperience(int amount)
    {
        if (amount <= 0)
        {
            return;
        }
        Experience += amount;
        PlayerLevelData next;
        while ((next = NextPlayerLevelData) != null && Experience >= next.m_experience)
        {
            PlayerLevel = next.m_level;
            if (OnLevelUp != null)
            {
                OnLevelUp(PlayerLevel);
            }
            if (OnLevelChange != null)
            {
                OnLevelChange();
            }
            WindowsManager.Instance.EnqueueWindow("UILevelUpWindow", PlayerLevel);
        }
        GameManager.Instance.Store();
    }

    public bool IsSharedOrFacebookUserIdDefined()
    {
        return !string.IsNullOrEmpty(UserFacebookId) || !string.IsNullOrEmpty(SharedUserId);
    }

    public bool IsBannedForTimeCheating()
    {
        return CheaterState == CheaterStatus.Cheater;
    }

    /// Takes the server's ban records; the server's time-cheating ban marks the player, its absence ends a ban being lifted.
    public void ProcessServerPlayerBanRecords(List<PlayerBanRecord> records)
    {
        BanInfo = new PlayerBanInfo(records);
        bool timeCheating = BanInfo.IsBannedFor(PlayerBanReason.TimeCheating);
        if (timeCheating && CheaterState == CheaterStatus.None)
        {
            CheaterState = CheaterStatus.Cheater;
        }
        else if (!timeCheating && CheaterState == CheaterStatus.NeedStopBan)
        {
            CheaterState = CheaterStatus.None;
        }
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData[KEY_PLAYER_DATA] = new Dictionary<string, object>
        {
            { "player_level", PlayerLevel },
            { "expirience", Experience },
            { "money_game", MoneyGame },
            { "money_real", MoneyReal },
            { "purchased_money_real", PurchasedMoneyReal },
            { "user_id", UserId },
            { "shared_user_id", SharedUserId },
            { "facebook_user_id", UserFacebookId },
            { "user_name", UserName },
            { "cheater_state", (int)CheaterState }
        };
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        Dictionary<string, object> data = gameData.GetData(KEY_PLAYER_DATA, null);
        bool found = data != null;
        data = data ?? new Dictionary<string, object>();
        Experience = data.GetInt("expirience", 0);
        PlayerLevelData levelData = FindPlayerLevelDataForExp(Experience);
        PlayerLevel = data.GetInt("player_level", levelData != null ? levelData.m_level : 1);
        MoneyGame = data.GetInt("money_game", found ? 0 : m_StartMoneyGame);
        MoneyReal = data.GetInt("money_real", found ? 0 : m_StartMoneyReal);
        PurchasedMoneyReal = data.GetInt("purchased_money_real", 0);
        UserId = data.GetString("user_id", null);
        if (string.IsNullOrEmpty(UserId))
        {
            UserId = Guid.NewGuid().ToString("N");
        }
        SharedUserId = data.GetString("shared_user_id", string.Empty);
        UserFacebookId = data.GetString("facebook_user_id", string.Empty);
        UserName = data.GetString("user_name", string.Empty);
        CheaterState = (CheaterStatus)data.GetInt("cheater_state", 0);
        if (OnUpdateMoney != null)
        {
            OnUpdateMoney();
        }
        if (OnLevelChange != null)
        {
            OnLevelChange();
        }
        return true;
    }
}
