/*
 * One raid entry. The setCard methods fill in the reward texts and remember raidID. setRaidStatus
 * picks the background and decides which of three controls shows: search, start, or timer. The
 * button handlers pass raidID or the clan flag on to RaidController.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaidCard : MonoBehaviour
{
    public Text firstReardText;
    public Text secondRevardText;
    public Text raidName;
    public Text hpCount;
    public Image bg;
    public Button startSearchRaidButton;
    public Button startRaidButton;

    public GameObject raidTimerButton;
    public Text raidTimer;

    private int raidID;

    public void setCardPersonal(RaidsInfo.PersonalRaidRevard curRaidRevard, int difficulty)
    {
        // Taxes are refreshed before TaxesPerHour is read, so the gold reward is the raid's tax
        // factor times the hourly taxes; for example, 2 times 50 gives 100.
        MainController.Instance.UpdateTaxes();
        firstReardText.text = (curRaidRevard.goldTaxPecent * MainController.TaxesPerHour).ToString();
        secondRevardText.text = (curRaidRevard.magicDust).ToString();
        raidID = curRaidRevard.raidID;
        setRaidText(curRaidRevard.reward_hp_package);
    }

    public void setCardClan(RaidsInfo.ClanRaidRevard curRaidRevard, int difficulty)
    {
        MainController.Instance.UpdateTaxes();
        raidID = curRaidRevard.raidID;
        setRaidText(curRaidRevard.reward_hp_package);
    }

    private void setRaidText(int damageCount)
    {
        // Both labels are fixed Russian strings and are not looked up through TextController; the
        // second one embeds the damage amount per reward package.
        raidName.text = "слабые";
        hpCount.text = "За каждые " + damageCount + " урона";
    }

    public void setRaidStatus(bool isActive, bool isClan, bool isCurrent)
    {
        // The card first resets to the inactive sprite with all controls hidden, so an early
        // return leaves it in that state.
        bg.sprite = RaidController.Instance.raidCardNonActiveSprite;
        startSearchRaidButton.gameObject.SetActive(false);
        startRaidButton.gameObject.SetActive(false);
        raidTimerButton.SetActive(false);

        // Raid points are truncated to int.
        int points = (int)(isClan ? Player.Instance.MyData.clanRaidPoints : Player.Instance.MyData.personalRaidPoints);
        int count = isClan ? OnlineBuffer.Instance.RaidsClanMembers.Count : OnlineBuffer.Instance.RaidsPersonalMembers.Count;

        // Returns early when there are no points or fewer members than RaidMemberMaximum, and a
        // raid of that kind is already current (a nonzero RaidID).
        if (points == 0 || count < BalanceController.RaidMemberMaximum)
            if ((isClan ? OnlineBuffer.Instance.CurrentClanRaid.RaidID : OnlineBuffer.Instance.CurrentPersonalRaid.RaidID) != 0)
                return;

        // An active current raid shows the timer if it cannot be played yet and the start button
        // otherwise. An active raid that is not current stays inactive with no controls. An
        // inactive raid gets the active sprite and the search button.
        if (isActive)
        {

            if (isCurrent)
            {
                bg.sprite = RaidController.Instance.raidCardActiveSprite;

                var canPlay = isClan ? OnlineBuffer.Instance.CurrentClanRaid.isCanBePlayedClan() : OnlineBuffer.Instance.CurrentPersonalRaid.isCanBePlayedPersonal();

                if (!canPlay)
                    raidTimerButton.SetActive(true);
                else
                    startRaidButton.gameObject.SetActive(true);
            }
        }
        else
        {
            bg.sprite = RaidController.Instance.raidCardActiveSprite;
            startSearchRaidButton.gameObject.SetActive(true);
        }

    }

    public void timerUpdater(string time)
    {
        raidTimer.text = time;
    }

    // Событие на нажатие кнопки "Регистрация в рейд"
    public void registerToRaid(bool isClanRaid)
    {
        RaidController.Instance.RegisterToRaid(raidID, isClanRaid);
    }

    // Событие не нажатие кнопки "Вступить в рейд"
    public void strartRaid(bool isClanRaid)
    {
        RaidController.Instance.StartFight(isClanRaid);
    }
}
