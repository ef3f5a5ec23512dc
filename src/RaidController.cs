using UnityEngine;


/// <summary>
/// Raid window hub. Instance is overwritten by the last Awake, so only one should exist.
/// </summary>
public class RaidController : MonoBehaviour
{
    public static RaidController Instance;

    public RaidPanelController personalRaid;
    public RaidPanelController clanRaid;

    public UserPanelList usersList;

    public Sprite raidCardActiveSprite;
    public Sprite raidCardNonActiveSprite;

    void Awake()
    {
        Instance = this;
        // Subscribed in Awake rather than OnEnable, so the handlers are not added again each time
        // the window reopens.
        ServerController.OnPersonalRaidUpdate += updateListsPersonal;
        ServerController.OnClanRaidUpdate += updateListsClan;
    }

    void OnEnable()
    {      
        // Both lists are requested again each time the window is shown. The panels refresh only
        // when the update events fire.
        ServerController.Instance.GetRaidPersonalList();
        ServerController.Instance.GetRaidClanList();    
    }

    void updateListsPersonal()
    {
        personalRaid.updateRaidCards();
        personalRaid.updateMemberCars();
    }

    void updateListsClan()
    {
        clanRaid.updateRaidCards();
        clanRaid.updateMemberCars();
    }

    /// <summary>
    /// Регистация на рейд
    /// </summary>
    /// <param name="raidID">Сервеный ИД для рейда</param>
    /// <param name="isClanRaid">Клановый рейд?</param>
    public void RegisterToRaid(int raidID, bool isClanRaid)
    {
        // raidID indexes BalanceController.RaidsBalance. Only that entry's Difficulty is sent to
        // the server.
        if (isClanRaid)
            ServerController.Instance.RaidClanRegister(BalanceController.Instance.RaidsBalance[raidID].Difficulty);
        else
            ServerController.Instance.RaidPersonalRegister(BalanceController.Instance.RaidsBalance[raidID].Difficulty);
    }

    /// <summary>
    /// Запускает бой
    /// </summary>
    /// <param name="isClanRaid">Клановый рейд?</param>
    public void StartFight(bool isClanRaid)
    {
        OnlineBuffer.Instance.ClanRaidStarted = isClanRaid;
        if (isClanRaid)
            ServerController.Instance.RaidClanFight();
        else
            ServerController.Instance.RaidPersonalFight();
    }

    /// <summary>
	/// Переходит к бою, если противник получен
	/// </summary>
	public void ToFight()
    {
        // Does nothing until an enemy team has been received, so it can be called again later.
        if (OnlineBuffer.Instance.EnemyTeam != null)
        {
            // The battle type is set before the windows close and the battle starts.
            MainController.CurrentBattle = BattleType.Raid;
            Interface.Instance.CloseAllWindows();
            Interface.Instance.BattlePanel.GetComponent<BattlePanel>().windowFrom = BattlePanel.WindowFromID.LEAGUE; //LEAGUE == Raids
            Interface.Instance.ToBattle();
        }
    }
    /// <summary>
	/// Интерфейс закрытия окна рейдов
	/// </summary>
	public void closeWindow()
    {
        Interface.Instance.CloseRaidsWindow();
    }

    /// <summary>
    /// Открывает список юзеров в рейде
    /// </summary>
    /// <param name="isClan">Клановый ли рейд</param>
    /// <param name="userID">Юзер, котрый нам нужен</param>
    public void openUsersList(bool isClan, int userID)
    {
        usersList.gameObject.SetActive(true);
        usersList.setUsers(isClan, userID);
    }

    /// <summary>
    /// Высчитывает таймер обновления рейда
    /// </summary>
    /// <param name="minutesLeft">Минут до отката</param>
    /// <param name="secondsLeft">Секунд до отката</param>
    /// <param name="raidCooldown">Кулдаун рейда</param>
    /// <returns>Строчка таймера</returns>
    public string calculateTimeString(out int minutesLeft, out int secondsLeft, int raidCooldown)
    {
        // Seconds left in the current cooldown cycle. For example, a cooldown of 3600 with
        // ServerTime % 3600 = 600 leaves 3000. raidCooldown must not be zero.
        minutesLeft = OnlineBuffer.toDateTime(raidCooldown - OnlineBuffer.ServerTime % raidCooldown).Minute;
        secondsLeft = BalanceController.DAY_MINS_SECONS - (OnlineBuffer.toDateTime(OnlineBuffer.ServerTime).Second % BalanceController.DAY_MINS_SECONS);

        // Both fields are padded to two digits. A seconds value equal to DAY_MINS_SECONS is shown
        // as 00.
        StringConcatenator.Instance
            .Add(string.Format("{0:00}", minutesLeft))
            .Add(":")
            .Add(string.Format("{0:00}", (secondsLeft == BalanceController.DAY_MINS_SECONS ? 0 : secondsLeft)));

        return StringConcatenator.Instance.getString();
    }
}
