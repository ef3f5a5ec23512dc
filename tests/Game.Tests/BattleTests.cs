/*
 * Drives the game through quest battles and a debug fight inside a GameRun, where each test logs
 * in first and disposes the run at the end. Tests write straight into the server's stored user
 * record or into player and fight fields. They then move the engine with EngineHost.Settle,
 * RunUntil or Step, and compare the record, window labels and fight state against the values read
 * beforehand. GameRun.FightToEnd plays a battle out. In these tests BattleResult reads 1 after a
 * win and 0 after a "Defeat". Blow sends a single sword hit so dodge, crit and death can be
 * checked one blow at a time.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Quests, the battle, results, report and level-up; the debug fight.
public class BattleTests
{
    /// <summary>
    /// The user_model of the logged-in user as the server stores it. Writes here change the
    /// server's state directly, and reads show what the game's requests did to it.
    /// </summary>
    static JObject Model { get { return (JObject)GameRun.Server.FindUser(ServerController.UserID).State["user_model"]; } }

    static void OpenFirstQuest()
    {
        Interface.Instance.openQuestWindow();
        // The window's CardList is read only after Settle has run the engine. Callers then read
        // QuestStartWindow for the chosen quest.
        EngineHost.Settle();
        QuestWindow.Instance.OnMemberSelect(QuestWindow.Instance.CardList[0]);
    }

    [Fact]
    public void QuestBattleIsWonPaidReportedAndLevelsUp()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            // Exp is set to 95 just before the fight so that the quest's reward takes the player
            // to level 2, which the level-up window must then show.
            Model["exp"] = 95;
            OpenFirstQuest();
            Quest quest = QuestStartWindow.Instance.CurrentQuest;
            Assert.Equal(quest.GoldReward.ToString(), QuestStartWindow.Instance.GoldLabel.text);
            // Gold and quest points are read before Engage so the changes can be checked. For
            // example, with 100 gold and a reward of 30 the model and the status label must both
            // read 130, and the points must drop by the quest's QuestPoints.
            int gold = Model["gold"].Value<int>(), points = Model["quest_points"].Value<int>();
            QuestStartWindow.Instance.Engage();
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();

            Assert.Equal(1, (int)MainController.BattleResult);
            Assert.Equal(points - quest.QuestPoints, Model["quest_points"].Value<int>());
            Assert.Equal(gold + quest.GoldReward, Model["gold"].Value<int>());
            Assert.Equal((gold + quest.GoldReward).ToString(), MainStatusPanel.Instance.GoldLabel.text);
            // Both sides are cut to int, so only the whole part of the reputation is compared.
            Assert.Equal((int)quest.ReputationReward, (int)BalanceController.Instance.GetQuestGroup(1).Reputation);
            VictoryWindow victory = Interface.Instance.ResultWindow.GetComponent<VictoryWindow>();
            Assert.True(victory.gameObject.activeSelf);
            Assert.Equal(quest.GoldReward.ToString(), victory.GoldLabel.text);
            Assert.Equal("2", Interface.Instance.LevelUpInstance.GetComponent<LevelWindow>().LevelLabel.text);

            victory.ShowReport();
            ReportWindow report = Interface.Instance.ReportWindow.GetComponent<ReportWindow>();
            // dealt sums the Damage of every MyAnalytics entry. The report must list one entry per
            // battle hero, and the fight must have dealt some damage.
            float dealt = BattleController.Instance.MyAnalytics.Sum(a => a.Damage);
            Assert.Equal(Player.Instance.GetBattleHeroes().Count, report.MyHeroesList.Count);
            Assert.True(dealt > 0);
        }
    }

    [Fact]
    public void QuestWithoutPointsOpensTheShopAndSendsNothing()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            OpenFirstQuest();
            // Points are zeroed after the quest window is open, so Engage finds too few. The quest
            // shop opens instead, and no stored quest may be marked in progress.
            Player.Instance.QuestPoints = 0;
            QuestStartWindow.Instance.Engage();
            EngineHost.Settle();
            Assert.True(Interface.Instance.QuestShopWindow.activeSelf);
            Assert.DoesNotContain(GameRun.Server.FindUser(ServerController.UserID).State["quests"], q => (int)q["in_progress"] == 1);
        }
    }

    [Fact]
    public void QuestLeftInProgressIsLostAtLogin()
    {
        string path;
        int id;
        using (GameRun first = new GameRun())
        {
            Assert.True(first.LoggedIn());
            // The data path and user ID are kept so the second run starts from the same local data
            // and the test can still reach the same server user.
            path = first.DataPath;
            id = ServerController.UserID;
        }
        // The server record is changed between the runs to leave a quest in progress. The second
        // login must set it back to 0 and send quest_finish, which shows in that run's log.
        JToken quest = GameRun.Server.FindUser(id).State["quests"][0];
        quest["in_progress"] = 1;
        using (GameRun second = new GameRun(path))
        {
            Assert.True(second.LoggedIn());
            EngineHost.Settle();
            Assert.Equal(0, (int)quest["in_progress"]);
            Assert.Contains("quest_finish", second.Log);
        }
    }

    // The debug fight: generated NPCs, nothing sent; the side that loses its last hero loses.
    [Fact]
    public void DebugFightEndsWhenOneSideIsDown()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            // The 2 here matches the two enemies asserted below.
            MainController.Instance.LoadDebugBattle(2, 500);
            Assert.True(EngineHost.RunUntil(() => FightController.FightStarted, 20f));
            Assert.Equal(2, FightController.Instance.EnemyPool.Count);
            Assert.True(GameRun.FightToEnd());
            Assert.Equal(0, (int)MainController.BattleResult);
            Assert.DoesNotContain("_finish", run.Log);
            VictoryWindow result = Interface.Instance.ResultWindow.GetComponent<VictoryWindow>();
            Assert.Equal("Defeat", result.TitleLabel.text);
            // The report by misses, where the player's heroes missed nothing: each bar keeps a width.
            result.ShowReport();
            ReportWindow report = Interface.Instance.ReportWindow.GetComponent<ReportWindow>();
            report.SetFilter(2);
            Assert.DoesNotContain(report.MyHeroesList, c => float.IsNaN(c.MyProgressBar.sizeDelta.x));
        }
    }

    // Blows come through the target's body contact: dodge and crit by the tables, a dead hero stops.
    [Fact]
    public void BlowsDodgeCritAndDeath()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            MainController.Instance.LoadDebugBattle(1, 10);
            Assert.True(EngineHost.RunUntil(() => FightController.FightStarted, 20f));
            FightController fc = FightController.Instance;
            // Pausing keeps the heroes from acting on their own while single blows are checked.
            // They resume only for the death check.
            fc.PauseHeroes(true);
            HeroAI friend = fc.FriendsPool[0], enemy = fc.EnemyPool[0];
            // Dodge and crit chances are keyed by attacker ID, a dot, then target ID: for IDs 3
            // and 7 the key is "3.7".
            string key = friend.ID + "." + enemy.ID;

            // A dodge chance of 1 makes the blow miss, so health is unchanged and the attacker's
            // MissDamageDeal grows.
            fc.DodgeTable[key] = 1f;
            float health = enemy.Health;
            Blow(friend, enemy);
            Assert.Equal(health, (float)enemy.Health);
            Assert.True(friend.MissDamageDeal > 0);

            fc.DodgeTable[key] = 0f;
            fc.CritTable[key] = 1f;
            Blow(friend, enemy);
            // Expected crit damage: crit power reduced by the target's far defence for BasicType 4
            // or 5, otherwise by its close defence, clamped to 0..0.9, then less the absolute
            // shield. The result is at least 1 and at most the health left. For example, power 50,
            // defence 0.2 and shield 5 give 50 × 0.8 − 5 = 35, compared to 3 decimals.
            bool ranged = friend.CurrentHero.BasicType == 4 || friend.CurrentHero.BasicType == 5;
            float defence = ranged ? enemy.CurrentHero.DefFarBonus : enemy.CurrentHero.DefCloseBonus;
            float crit = friend.CurrentHero.CritPower * (1f - Mathf.Clamp(defence, 0f, 0.9f)) - enemy.CurrentHero.AbsoluteShieldBonus;
            Assert.Equal(Mathf.Min(health, Mathf.Max(crit, 1f)), health - enemy.Health, 3);

            // A spell far above any health kills the enemy. Its AttackCount must then stay the
            // same over two seconds of running, and the fight must end as a win.
            enemy.SpellDamage(100000f, 0);
            Assert.False(enemy.Alive);
            int attacks = enemy.AttackCount;
            fc.PauseHeroes(false);
            EngineHost.RunUntil(() => false, 2f);
            Assert.Equal(attacks, (int)enemy.AttackCount);
            Assert.True(EngineHost.RunUntil(() => fc.IsFinished(), 3f));
            Assert.Equal(1, (int)MainController.BattleResult);
        }
    }

    // Sends a sword of the attacker onto the target and lets the contact happen.
    static void Blow(HeroAI attacker, HeroAI target)
    {
        // The sword appears at the target's position, so it touches the target's body on the next
        // steps. SetOwner and SetStats tie the hit to the attacker's team, ID, attack power and
        // the target's line.
        GameObject sword = (GameObject)Object.Instantiate(BattleStorage.Instance.GetWeapon("Sword"), target.transform.position, Quaternion.identity);
        Weapon w = sword.GetComponent<Weapon>();
        w.SetOwner(attacker.TeamID, attacker.ID);
        w.SetStats(new WeaponStat(attacker.CurrentHero.AttackPower) { LineID = target.LineID });
        // Two steps, each as long as the fixed step in Time, let the contact happen before the
        // caller checks the target.
        EngineHost.Step(0.02f);
        EngineHost.Step(0.02f);
    }
}
