/*
 * Drives the hero windows by calling their handlers directly, then checks both the client objects
 * and the in-process server's stored state for the logged-in user. Each test builds a GameRun,
 * requires a login past the faction window, and disposes it when its using block ends, which
 * resets the engine for the next test. Helpers read the server's JSON for that user (State, Unit,
 * Gold), look for a sent command in the client log (Sent), and run frames until a command has its
 * answer (Answered). Tests that reload the scene finish by checking that a static event no longer
 * calls destroyed objects.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Hire, team, level, rarity, class, training, consume and sell, then the rules they rest on.
public class HeroTests
{
    /// <summary>
    /// Shared opening for every test: a fresh run with its own temp data path, logged in with the
    /// faction window closed, so the test starts on the main screen.
    /// </summary>
    static GameRun Start()
    {
        GameRun run = new GameRun();
        // LoggedIn runs frames for up to 30 seconds; a false result fails the test here rather
        // than in a later, less clear assertion.
        Assert.True(run.LoggedIn());
        return run;
    }

    /// <summary>
    /// Each access looks the user up again by the client's current ServerController.UserID, so the
    /// server's state is read after each answered command.
    /// </summary>
    static JObject State => GameRun.Server.FindUser(ServerController.UserID).State;
    /// <summary>
    /// Returns null when no unit has the id, which the consume and sell tests use to check that a
    /// hero is gone from the server.
    /// </summary>
    static JObject Unit(int id) => State["units"].Children<JObject>().FirstOrDefault(u => (int)u["id"] == id);
    static int Gold => (int)State["user_model"]["gold"];
    /// <summary>
    /// The semicolon after the name is part of the match, so a logged command whose name only
    /// begins with cmd does not count as sent.
    /// </summary>
    static bool Sent(GameRun run, string cmd) => run.Log.Contains("cmd_id:" + cmd + ";");

    static void Answered(string cmd)
    {
        // Fails the test if the command has no answer within 10 seconds of frames.
        Assert.True(EngineHost.RunUntil(() => ServerController.Instance.IsCommandReady(cmd), 10f));
    }

    /// <summary>
    /// Message window 5 is read as the need-resource window; the short-resource test reads its
    /// shortfall and text from it.
    /// </summary>
    static NeedResourceWindow Need => (NeedResourceWindow)Interface.Instance.GetMessageWindow(5);

    [Fact]
    public void HireSearchesALocationAndTheBoughtHeroJoinsTheFreeSlot()
    {
        using (GameRun run = Start())
        {
            // Taking hero 3 off the team first leaves a free slot, so the hired hero can be added
            // to the team by unit_team_add.
            Player.Instance.RemoveFromTeam(Player.Instance.getHero(3));
            Answered("unit_team_remove");
            Interface.Instance.openHireWindow();
            HireWindow list = HireWindow.Instance;
            list.OnMemberSelect(list.CardList[1]);
            // Choosing the second location card sends no search.
            Assert.False(Sent(run, "unit_create_scout_search"));
            list.OnMemberSelect(list.CardList[0]);
            Answered("unit_create_scout_search");
            // Gold starts at 1000 and the search costs 100, so 1000 - 100 = 900.
            Assert.Equal(900, Gold);
            Assert.True(HireResultWindow.Instance.gameObject.activeSelf);
            // The heroes found stay ready: hire opens them again, with no new search.
            HireResultWindow.Instance.CloseWindow();
            Interface.Instance.openHireWindow();
            Assert.True(HireResultWindow.Instance.gameObject.activeSelf);
            HireHeroCard card = HireResultWindow.Instance.CardArray[0];
            Hero hired = card.CurrentHero;
            Assert.Equal(hired.Strength.ToString(), card.STRLabel.text);
            card.BuyHero();
            // The confirmation window must show the same price as the card the player bought from.
            Assert.Equal(card.PriceLabel.text, ((PurchaseConfirm)Interface.Instance.GetMessageWindow(MessageType.PurchaseConfirm)).PriceLabel.text);
            HireResultWindow.Instance.Confirm();
            Answered("unit_create_scout_select");
            Answered("unit_team_add");
            // The hire price is charged on top of the search, so gold is 900 minus the hero's
            // HirePrice.
            Assert.Equal(900 - hired.HirePrice, Gold);
            Assert.True(Player.Instance.getHero(hired.ID).isChoosen);
            Assert.Equal(1, (int)Unit(hired.ID)["is_team"]);

            // A second search, then NewHire: the server drops the scout entry and the location
            // list shows again.
            Interface.Instance.openHireWindow();
            list.OnMemberSelect(list.CardList[0]);
            Answered("unit_create_scout_search");
            HireResultWindow.Instance.NewHire();
            Answered("unit_create_scout_abandon");
            Assert.Null(State["scout"]);
            Assert.True(list.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TeamButtonsMoveHeroesAndAFullTeamTakesNoMore()
    {
        using (GameRun run = Start())
        {
            // The battle's results sort the heroes by power; back on the strip the team leads again.
            Interface.Instance.openQuestWindow();
            // Settle runs frames until the opened window has finished setting up.
            EngineHost.Settle();
            QuestWindow.Instance.OnMemberSelect(QuestWindow.Instance.CardList[0]);
            QuestStartWindow.Instance.Engage();
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            // A BattleResult of 1 is taken as a win; the victory window is closed next.
            Assert.Equal(1, (int)MainController.BattleResult);
            Interface.Instance.ResultWindow.GetComponent<VictoryWindow>().Close();
            EngineHost.Settle();
            Assert.True(HeroPanel.Instance.CardList[0].CurrentHero.isChoosen);

            HeroCard bench = HeroPanel.Instance.CardList.First(c => c.CurrentHero != null && !c.CurrentHero.isChoosen);
            // The team is full, so moving a benched hero in is refused before any unit_team_add is
            // sent.
            bench.ToTeam();
            Assert.False(Sent(run, "unit_team_add"));
            HeroCard first = HeroPanel.Instance.CardList[0];
            Hero leaving = first.CurrentHero;
            // Pressing the first card selects it on the manage panel, whose team button then
            // removes that hero.
            first.Press();
            ManagePanel.Instance.PressFromTeam();
            Answered("unit_team_remove");
            Assert.Equal(0, (int)Unit(leaving.ID)["is_team"]);
            // The removed hero stays on the strip, shown with its disabled state.
            Assert.Contains(HeroPanel.Instance.CardList, c => c.CurrentHero == leaving && c.DisabledState.activeSelf);

            Interface.Instance.OpenTeamWindow();
            TeamManager team = TeamManager.Instance;
            // One of the three places is now free, so the team window counts 2/3.
            Assert.Equal("2/3", team.CountLabel.text);
            CardHeroTeam card = team.TeamList.First(c => c.CurrentHero == leaving);
            card.OnPress();
            Assert.True(team.ToTeamButton.activeSelf);
            team.ToTeam();
            Answered("unit_team_add");
            Assert.Equal("3/3", team.CountLabel.text);
            Assert.True(leaving.isChoosen);
            Assert.True(team.TeamList[0].gameObject.activeSelf);

            // With a second page, a hero joining from it counts in the team's health.
            foreach (int id in new[] { 5, 6, 7 })
            {
                // Copies of unit 4 with ids 5, 6 and 7 go into both the server's units and the
                // client's heroes, keeping the two sides matched while giving the team window a
                // second page.
                JObject copy = (JObject)Unit(4).DeepClone();
                copy["id"] = id;
                ((JArray)State["units"]).Add(copy);
                OnlineBuffer.Instance.ParseHero(JSON.Parse(copy.ToString()), true);
            }
            // Freeing a place first lets a hero from the second page join.
            Player.Instance.RemoveFromTeam(leaving);
            Answered("unit_team_remove");
            team.Next();
            team.TeamList[0].OnPress();
            team.ToTeam();
            Answered("unit_team_add");
            // The health label must equal the sum over GetBattleHeroes, so it includes the hero
            // that joined from page two.
            Assert.Equal(Player.Instance.GetBattleHeroes().Sum(h => h.Health).ToString(), team.HealthPoints.text);

            // After a scene change the destroyed strip hears no team change.
            Assert.True(run.Reload());
            Assert.False(GameRun.CallsDestroyed(ServerController.OnTeamChange));
        }
    }

    [Fact]
    public void LevelUpSpendsTheLevelPriceAndNextWalksTheRoster()
    {
        using (GameRun run = Start())
        {
            Hero hero = Player.Instance.getHeroAtIndex(0);
            HeroPanel.Instance.CardList[0].OpenHeroWindow();
            HeroWindow window = HeroWindow.Instance;
            // The first level costs 100 gold; from 1000 that leaves 900.
            Assert.Equal("100", window.LevelCost.text);
            int strength = hero.Strength;
            window.LevelUp();
            Answered("unit_upgrade_level");
            Assert.Equal(900, Gold);
            Assert.Equal("2", window.LevelLabel.text);
            Assert.Equal("+1", window.MightAddLabel.text);
            // The server raises strength by exactly the +1 the window shows.
            Assert.Equal(strength + 1, (int)Unit(hero.ID)["strength"]);
            window.Next();
            // Next and Prev walk the roster by index: from index 0 to 1 and back to the same hero
            // object.
            Assert.Same(Player.Instance.getHeroAtIndex(1), window.CurrentHero);
            window.Prev();
            Assert.Same(hero, window.CurrentHero);

            // After a scene change the destroyed window hears no upgrade.
            Assert.True(run.Reload());
            Assert.False(GameRun.CallsDestroyed(ServerController.OnHeroUpgrade));
        }
    }

    [Fact]
    public void RarityUpSpendsCrystalsAndRaisesTheLevelCap()
    {
        using (GameRun run = Start())
        {
            Hero hero = Player.Instance.getHeroAtIndex(0);
            Interface.Instance.OpenHeroWindow(hero);
            HeroWindow.Instance.RarityUp();
            UpRarityMessage message = (UpRarityMessage)Interface.Instance.GetMessageWindow((int)Enums.WindowCode.UpRarityMessage);
            Assert.True(message.gameObject.activeSelf);
            // Rarity costs 30 crystals; with 50 at the start, 50 - 30 = 20 remain.
            Assert.Equal("30", message.PriceLabel.text);
            message.Buy();
            Answered("unit_upgrade_rareness");
            Assert.Equal(20, (int)State["user_model"]["crystals"]);
            Assert.Equal(2, hero.RareLevel);
            // The second rarity, shown as UNCOMMON, raises the level cap to 20.
            Assert.Equal(20, (int)hero.RarityStats.MaxLevel);
            Assert.Equal("UNCOMMON", HeroWindow.Instance.RarityLabel.text);
        }
    }

    [Fact]
    public void ClassChoiceSpendsCrystalsAndAppliesTheSubclassBonus()
    {
        using (GameRun run = Start())
        {
            Hero hero = Player.Instance.getHeroAtIndex(0);
            // Level 5 is written to both the server's unit and the client hero, after which the
            // class button is expected to show.
            Unit(hero.ID)["level"] = hero.Level = 5;
            Interface.Instance.OpenHeroWindow(hero);
            Assert.True(HeroWindow.Instance.ClassButton.activeSelf);
            int health = hero.Health;
            HeroWindow.Instance.ToSubclass();
            ClassCard veteran = ClassWindow.Instance.CardList[1];
            veteran.Select();
            Assert.Equal(veteran.GetClass().ClassName, ClassWindow.Instance.NextClassLabel.text);
            ClassWindow.Instance.Engage();
            Answered("unit_upgrade_class");
            // The class change costs 20 crystals: 50 - 20 = 30.
            Assert.Equal(30, (int)State["user_model"]["crystals"]);
            Assert.Equal((int)veteran.GetClass().ID, hero.HeroSubClass);
            // Parameter 7 holds the subclass bonus of 0.05 afterwards, and health must rise above
            // its earlier value.
            Assert.Equal(0.05f, hero.GetParameter(7));
            Assert.True(hero.Health > health);

            // A hero at the end of its branch is offered no class.
            Hero last = Player.Instance.getHero(2);
            // Subclass 304 at level 20 is treated by the test as the end of a branch, so the class
            // window offers no class and hides its advance button.
            last.HeroSubClass = 304;
            last.Level = 20;
            Interface.Instance.OpenHeroWindow(last);
            HeroWindow.Instance.ToSubclass();
            Assert.Null(ClassWindow.Instance.SelectedClass);
            Assert.False(ClassWindow.Instance.AdvanceButton.activeSelf);
        }
    }

    [Fact]
    public void TrainingSpendsPointsAndGoldAndRaisesTheStat()
    {
        using (GameRun run = Start())
        {
            Hero hero = Player.Instance.getHeroAtIndex(0);
            HeroPanel.Instance.CardList[0].OpenTraining();
            TrainingWindow window = TrainingWindow.Instance;
            // Applying with nothing selected only shows a message.
            window.ApplyTraining();
            Assert.Equal("Select a training first.", Interface.Instance.GetMessageWindow((int)Enums.WindowCode.UserInfoMessage).userInfoLabel.text);
            TrainingButton agility = window.ButtonList[1];
            agility.Train();
            // Train marks the agility button and Select shows its +1 in the second bonus label.
            agility.Select();
            Assert.Equal("+1", window.Bonus2Label.text);
            int before = hero.Agility;
            window.ApplyTraining();
            Answered("unit_upgrade_train");
            Assert.Equal((before + 1).ToString(), window.AgLabel.text);
            // Training spends one point, 10 - 1 = 9 of 50, and 100 gold, 1000 - 100 = 900.
            Assert.Equal("9/50", window.TrainPointsLabel.text);
            Assert.Equal(900, Gold);

            // The medium tier's button 6 is locked: applying shows a message and the server still
            // holds 9 points.
            window.SetMedium();
            window.ButtonList[6].Train();
            window.ApplyTraining();
            Assert.Equal("This training is locked.", Interface.Instance.GetMessageWindow((int)Enums.WindowCode.UserInfoMessage).userInfoLabel.text);
            Assert.Equal(9, (int)State["user_model"]["train_points"]);
        }
    }

    [Fact]
    public void FeedingAHeroGrowsTheOthersPrimaryStat()
    {
        using (GameRun run = Start())
        {
            Interface.Instance.OpenTeamWindow();
            TeamManager team = TeamManager.Instance;
            // Hero 4 is fed to hero 1; the card lookups use ?. because cards without a hero are in
            // the list.
            CardHeroTeam used = team.TeamList.First(c => c.CurrentHero?.ID == 4), kept = team.TeamList.First(c => c.CurrentHero?.ID == 1);
            used.OnPress();
            team.UseHero();
            kept.OnPress();
            UseConfirm confirm = (UseConfirm)Interface.Instance.GetMessageWindow(4);
            // The confirmation shows a +1 gain, and hero 1's strength then reads 15 and it is
            // marked ConsumeUpgraded.
            Assert.Equal("+1", confirm.EffectLabel.text);
            team.ConfirmUse();
            Answered("unit_upgrade_consume");
            // The fed hero is gone from the client, the server, and the active team cards.
            Assert.Null(Player.Instance.getHero(4));
            Assert.Null(Unit(4));
            Assert.Equal(15, Player.Instance.getHero(1).Strength);
            Assert.True(Player.Instance.getHero(1).ConsumeUpgraded);
            Assert.DoesNotContain(team.TeamList, c => c.gameObject.activeSelf && c.CurrentHero?.ID == 4);

            // A second feeding into hero 1 is refused because it has already been fed once.
            team.TeamList.First(c => c.CurrentHero?.ID == 2).OnPress();
            team.UseHero();
            team.TeamList.First(c => c.CurrentHero?.ID == 1).OnPress();
            Assert.Equal("This hero has\nalready been fed.", Interface.Instance.GetMessageWindow((int)Enums.WindowCode.UserInfoMessage).userInfoLabel.text);
        }
    }

    [Fact]
    public void SellingAHeroPaysItsPriceAndReturnsItsItems()
    {
        using (GameRun run = Start())
        {
            Interface.Instance.OpenTeamWindow();
            TeamManager team = TeamManager.Instance;
            team.TeamList.First(c => c.CurrentHero?.ID == 1).OnPress();
            team.SellHero();
            PurchaseConfirm confirm = (PurchaseConfirm)Interface.Instance.GetMessageWindow(MessageType.PurchaseConfirm);
            int price = int.Parse(confirm.PriceLabel.text);
            // Hero 1 sells for 60, so gold becomes 1000 + 60 and the client's gold must match the
            // server's.
            Assert.Equal(60, price);
            team.ConfirmSell();
            Answered("unit_sell");
            Assert.Equal(1000 + price, Gold);
            Assert.Equal(Gold, Player.Instance.Gold);
            Assert.Null(Player.Instance.getHero(1));
            // Item copy 6 that hero 1 wore is set free on the server (user_unit_id 0), and its
            // item is back in the client inventory with a count of 1.
            Assert.Equal(0, (int)State["items"].First(i => (int)i["id"] == 6)["user_unit_id"]);
            Item worn = OnlineBuffer.Instance.itemsDB[2];
            Assert.Contains(worn.itemID, Player.Instance.ItemsIDs);
            Assert.Equal(1, worn.itemCount);
            // Selling a team member leaves 2 of 3 places taken.
            Assert.Equal("2/3", team.CountLabel.text);
        }
    }

    // Rules: a short resource opens the need window with the shortfall and sends nothing.
    [Fact]
    public void ShortResourcesShowTheShortfallAndSendNothing()
    {
        using (GameRun run = Start())
        {
            // With 60 gold, the 100-gold search is short by 100 - 60 = 40.
            Player.Instance.Gold = 60;
            Interface.Instance.openHireWindow();
            HireWindow.Instance.OnMemberSelect(HireWindow.Instance.CardList[0]);
            Assert.Equal("40", Need.CountLabel.text);
            Assert.True(Need.gameObject.activeSelf);

            Hero hero = Player.Instance.getHeroAtIndex(0);
            Interface.Instance.OpenHeroWindow(hero);
            // The first level also costs 100, so the shortfall is again 40.
            HeroWindow.Instance.LevelUp();
            Assert.Equal("40", Need.CountLabel.text);

            // With 10 crystals, the 30-crystal rarity is short by 20.
            Player.Instance.Crystals = 10;
            HeroWindow.Instance.RarityUp();
            ((UpRarityMessage)Interface.Instance.GetMessageWindow((int)Enums.WindowCode.UpRarityMessage)).Buy();
            Assert.Equal("20", Need.CountLabel.text);

            // With no training points, one training needs 1 point.
            Player.Instance.TrainingPoints = 0;
            Interface.Instance.showTrainingWindow(hero);
            TrainingWindow.Instance.ButtonList[0].Train();
            TrainingWindow.Instance.ApplyTraining();
            Assert.Equal("Not enough training points.", Need.userInfoLabel.text);
            Assert.Equal("1", Need.CountLabel.text);

            // None of the four refused actions may appear in the log as sent.
            foreach (string cmd in new[] { "unit_create_scout_search", "unit_upgrade_level", "unit_upgrade_rareness", "unit_upgrade_train" })
                Assert.False(Sent(run, cmd));
        }
    }

    [Fact]
    public void SubclassBonusReplacesAndSkillBonusAdds()
    {
        using (GameRun run = Start())
        {
            Hero hero = Player.Instance.getHeroAtIndex(0);
            // Subclass 102 sets parameter 7 to 0.05 whatever value it held before, and sets
            // parameter 6 to 0.05 too.
            hero.HeroSubClass = 102;
            hero.SetParameter(7, 9f);
            hero.UpdateBonuses();
            Assert.Equal(0.05f, hero.GetParameter(7));
            Assert.Equal(0.05f, hero.GetParameter(6));
            BonusEffect skills = BalanceController.Instance.GetSkillBranch(hero.BasicType).TotalEffect;
            // The skill branch's +0.1 adds to the subclass value, 0.05 + 0.1 = 0.15, compared to 4
            // places; parameter 6 stays 0.05 despite the -0.5.
            skills.AddEffect(7, 0.1f);
            skills.AddEffect(6, -0.5f);
            hero.UpdateBonuses();
            Assert.Equal(0.15f, hero.GetParameter(7), 4);
            Assert.Equal(0.05f, hero.GetParameter(6));
            // Removes the effects this test added to the skill branch.
            skills.Clear();
        }
    }

    [Fact]
    public void ConsumeEfficiencyFollowsTheRarityRow()
    {
        using (GameRun run = Start())
        {
            Hero hero = Player.Instance.getHero(4);
            // Hero 4's rarity row gives 0.1; with RarityID 3 it gives 0.3.
            Assert.Equal(0.1f, BalanceController.Instance.GetConsumeEfficiency(hero));
            hero.RarityID = 3;
            Assert.Equal(0.3f, BalanceController.Instance.GetConsumeEfficiency(hero));
        }
    }
}
