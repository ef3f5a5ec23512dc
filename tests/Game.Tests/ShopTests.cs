/*
 * Checks purchases and rewards end to end: commands are typed as the host's press lines, server
 * JSON is read through Model, and labels are read back with See. Press asserts that a command
 * prints nothing. See keeps only the printed value, and Wait fails the test if a condition is not
 * met within 20 seconds. Real-money packs are tried first without a paying store, then with
 * UnityPurchasing's paid test mode and the server's store key. Both are reset in finally, so the
 * test cannot leave them switched on.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Shops, ad reward, daily tasks: the player's presses, the server's answers, what the windows show.
public class ShopTests
{
    static JObject Model => (JObject)GameRun.Server.FindUser(ServerController.UserID).State["user_model"];

    // What the player sees of a member, as the host prints it.
    static string See(string member)
    {
        string shown = Presses.Run(member);
        // Keeps what follows the first " = " and trims surrounding quotes, so a printed value of
        // "100" in quotes becomes 100.
        return shown.Substring(shown.IndexOf(" = ") + 3).Trim('"');
    }

    /// <summary>
    /// Any printed output counts as failure; only a null result passes.
    /// </summary>
    static void Press(string line) => Assert.Null(Presses.Run(line));

    static void Wait(Func<bool> done) => Assert.True(EngineHost.RunUntil(done, 20f));

    // The gaps between neighbouring cards of a carousel (100 wide): 60 as placed, or 160 edge to edge.
    static bool Apart(RectTransform[] cards)
    {
        // Sorting by x lets each gap be measured between neighbours in order.
        float[] xs = cards.Select(c => c.localPosition.x).OrderBy(x => x).ToArray();
        // Zip pairs each x with the one before it, so n cards give n-1 gaps. Each gap must be 60
        // or 160 within 0.1: positions 0, 160 and 320 pass, while 0 and 100 fail.
        return xs.Skip(1).Zip(xs, (next, x) => next - x).All(gap => Math.Abs(gap - 60) < 0.1f || Math.Abs(gap - 160) < 0.1f);
    }

    [Fact]
    public void RealMoneyPacksAreRefusedUnpaidAndGrantedWhenTheStorePays()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Press("Interface.OpenResourceShop");
            Press("ResourceWindow.SetCrystalTab");
            Assert.Equal("100", See("ResourceCard.AmountLabel"));
            Press("ResourceCard.PressBuy");
            // Off a mobile platform the card's buy press only logs, and the store call then fails
            // as unavailable.
            Assert.Contains("Need mobile platform to buy", run.Log);
            Press("ShopController.BuyItem gems_100");
            Assert.Contains("PurchasingUnavailable", run.Log);
            // A direct buyItem call with an empty signature reaches the server; the test waits for
            // its reply with id 269, and crystals stay at 50.
            ServerController.Instance.buyItem("{\"productId\":\"gems_100\"}", "{\"signature\":\"\"}");
            Wait(() => run.Log.Contains("\"id\":\"269\""));
            Assert.Equal(50, (int)Model["crystals"]);

            UnityPurchasing.TestPaidPurchases = true;
            GameRun.Server.StoreKey = UnityPurchasing.TestStoreKey;
            try
            {
                // With paid test purchases and the matching store key, the same pack reaches the
                // client and the label shows 150.
                Press("ShopController.BuyItem gems_100");
                Wait(() => See("StatusPanel.CrystalsLabel") == "150");
                Press("ResourceWindow.Close");
                Press("Interface.OpenSharesWindow");
                Assert.Equal("Starter offer", See("Stock.NameLabel"));
                Press("Stock.Buy");
                // The starter offer adds 100 crystals and a fifth hero, removes the stock from the
                // model and closes the shares window.
                Wait(() => !OnlineBuffer.StockAvaliable);
                Assert.Equal(250, (int)Model["crystals"]);
                Assert.Equal(5, Player.Instance.AllHeroes.Count);
                Assert.Null(Model["stock"]);
                Assert.Equal("inactive", See("Interface.SharesWindow"));
            }
            finally
            {
                UnityPurchasing.TestPaidPurchases = false;
                GameRun.Server.StoreKey = null;
            }
        }
    }

    [Fact]
    public void PremiumHeroIsPaidInCrystalsAndRevealed()
    {
        // Not in a using block, because run is replaced midway; finally disposes whichever
        // instance is current.
        GameRun run = new GameRun();
        try
        {
            Assert.True(run.LoggedIn());
            Press("Interface.OpenHeroShop");
            Press("HeroShop.TitanRecruit");
            // The titan recruit asks for 100 of a resource the player lacks, and no
            // unit_create_donate is sent.
            Assert.Equal("100", See("NeedResourceWindow.CountLabel"));
            Assert.DoesNotContain("unit_create_donate", run.Log);
            Press("NeedResourceWindow.CloseWindow");
            Press("PrimeHeroCard[0].GoldRecruit");
            // Through the spin each card stays 60 from the next, or 60 past its edge once it has come round.
            RectTransform[] cards = PrimeHeroShop.Instance.heroPrize.heroes;
            // Stops at the first bad gap or when the reward text ends in Lvl; the next assertion
            // fails if a bad gap stopped it.
            Wait(() => !Apart(cards) || See("ChestAnimController.revardInfo").EndsWith("Lvl"));
            Assert.True(Apart(cards));
            Hero hero = Player.Instance.AllHeroes.Find(h => h.ID == 5);
            Assert.Equal(hero.Strength.ToString(), See("ChestAnimController.strength"));
            // The revealed hero 5 has 150 as its highest stat, and the recruit used up all
            // crystals.
            Assert.Equal(150, Math.Max(hero.Strength, Math.Max(hero.Agility, hero.Intellect)));
            Assert.Equal(0, (int)Model["crystals"]);

            // A spin cut short by closing the shop leaves the idle roll at its own speed.
            Model["crystals"] = 50;
            // The first run is disposed before a new one reuses its data path, after 50 crystals
            // are written into the server model.
            run.Dispose();
            run = new GameRun(run.DataPath);
            Assert.True(run.LoggedIn());
            Press("Interface.OpenHeroShop");
            Press("PrimeHeroCard[0].GoldRecruit");
            Wait(() => PrimeHeroShop.Instance.heroPrize.heroUnlockWindow.activeSelf);
            EngineHost.Step(0.05f);
            Press("Interface.CloseHeroShop");
            Press("Interface.OpenHeroShop");
            // Closing mid-spin and reopening must leave moveSpeed at 3.
            Assert.Equal("3", See("PremiumHeroPrizeController.moveSpeed"));
        }
        finally { run.Dispose(); }
    }

    [Fact]
    public void PointPacksAndTeamSlotsArePaidAndRefusedAsPriced()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Press("Interface.OpenQuestShop");
            // Quest pack 1 costs 12 and brings quest points to 40; training pack 1 brings train
            // points to 40 and leaves 26 crystals.
            Assert.Equal("12", See("QuestPointCard[1].PriceLabel"));
            Press("QuestPointCard[1].Press");
            Wait(() => Player.Instance.QuestPoints == 40);
            Press("QuestShop.Close");
            Press("Interface.OpenTrainingShop");
            Press("TrainingPointCard[1].Press");
            Wait(() => OnlineBuffer.Instance.CurrentUserData.train_points == 40);
            Assert.Equal(26, (int)Model["crystals"]);
            // Pack 2 is refused, and the need window shows 9.
            Press("TrainingPointCard[2].Press");
            Assert.Equal("9", See("NeedResourceWindow.CountLabel"));
            // Slot 4 costs 500 gold and leaves 500; slot 5 asks 1000, more than is left, so the
            // need window shows 1000.
            Press("Interface.OpenBuySlot 4");
            Assert.Equal("500", See("SlotWindow.GoldLabel"));
            Press("SlotWindow.Buy");
            Wait(() => Player.Instance.TeamSlots == 4);
            Assert.Equal(500, (int)Model["gold"]);
            Press("Interface.OpenBuySlot 5");
            Press("SlotWindow.Buy");
            Assert.Equal("1000", See("NeedResourceWindow.CountLabel"));
        }
    }

    [Fact]
    public void VideoRewardIsPaidOncePerInterval()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Press("Interface.OpenQuestShop");
            // The first video pays 15 quest points. A second one right away opens the warning with
            // Label_AdError instead.
            Press("QuestShop.ShowVideo");
            Wait(() => Player.Instance.QuestPoints == 15);
            Press("QuestShop.ShowVideo");
            Assert.Equal("active", See("WarningWindow.gameObject"));
            Assert.Equal(TextController.Instance.getText("Label_AdError"), See("WarningWindow.userInfoLabel"));
        }
    }

    [Fact]
    public void CompletedTaskIsClaimedOnceAndAnOpenOneIsNot()
    {
        // The data path is kept so the second run reloads the same player, with the hire task
        // already done.
        string path;
        using (GameRun first = new GameRun())
        {
            Assert.True(first.LoggedIn());
            Assert.Contains("Step16:OK", first.Log);
            path = first.DataPath;
            Press("Interface.OpenTaskWindow");
            // A new player starts with three tasks.
            Assert.Equal("count 3", See("TaskWindow.CardList"));
            Press("Interface.openHireWindow");
            // Hiring one hero brings the roster to five and completes the hire task.
            HireWindow.Instance.OnMemberSelect(HireWindow.Instance.CardList[0]);
            Wait(() => Interface.Instance.HireResultWindow.activeSelf);
            HireResultWindow.Instance.CardArray[0].BuyHero();
            HireResultWindow.Instance.Confirm();
            Wait(() => Player.Instance.AllHeroes.Count == 5);
        }
        using (GameRun second = new GameRun(path))
        {
            Assert.True(second.LoggedIn());
            Press("Interface.OpenTaskWindow");
            Assert.Equal("Task_Hire", See("TaskCard[0].NameLabel"));
            Assert.Equal("1/1", See("TaskCard[0].ProgressLabel"));
            // Task 1 is still open: its claim button is hidden, and pressing Claim sends no
            // task_reward.
            Assert.Equal("inactive", See("TaskCard[1].ClaimButton"));
            Press("TaskCard[1].Claim");
            Assert.DoesNotContain("task_reward", second.Log);
            int gold = Player.Instance.Gold;
            // Claiming the hire task pays 100 gold and raises crystals to 55. It drops the list
            // from three tasks to two, so Task_Quests moves to the first card.
            Press("TaskCard[0].Claim");
            Wait(() => BalanceController.Instance.TaskList.Count == 2);
            Assert.Equal((gold + 100).ToString(), See("StatusPanel.GoldLabel"));
            Assert.Equal(55, (int)Model["crystals"]);
            Assert.Equal("Task_Quests", See("TaskCard[0].NameLabel"));
        }
    }
}
