using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The four sciences bought through their windows; prices, level requirements, bonuses on heroes.
public class ScienceTests
{
    // Presses the lines as typed, a frame apart, then runs frames until the condition holds.
    public static bool Press(Func<bool> until, params string[] lines)
    {
        // Stepping 0.05 seconds after each line gives the previous press engine time before the
        // next one runs.
        foreach (string line in lines)
        {
            Presses.Run(line);
            EngineHost.Step(0.05f);
        }
        // The condition is polled only after every line has run.
        return EngineHost.RunUntil(until, 10f);
    }

    static JObject State => GameRun.Server.FindUser(ServerController.UserID).State;

    [Fact]
    public void GeneralScienceRaisesTaxIncomeAndUnlocksHiring()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            MainController.Instance.UpdateTaxes();
            // The tax rate before any upgrade, compared below with the rate after one level.
            float income = MainController.TaxesPerHour;
            // Upgrading branch 2's card leaves 20 crystals and raises taxes by 10%: an income of
            // 100 per hour becomes 110.
            Assert.True(Press(() => Player.Instance.Crystals == 20, "Interface.OpenScienceSelect", "ScienceTypeCard[1].Press",
                "ScienceGeneral.SelectBranch 2", "UpgradeCard[2].Press", "ScienceGeneral.Upgrade"));
            Assert.Equal(1, (int)State["science_common"][0]["progress"]);
            Assert.Equal("Treasury", ScienceGeneral.Instance.NameLabel.text);
            Assert.True(ScienceGeneral.Instance.Branches[1].CardList[0].Active);
            MainController.Instance.UpdateTaxes();
            Assert.Equal(income * 1.1f, MainController.TaxesPerHour, 3);

            GeneralUpgrade needed;
            // Hiring tier 2 unlocks only after branch 1 is upgraded with the last 20 crystals.
            // Tier 3 stays locked and reports level 5 as the need.
            Assert.False(ScienceController.Instance.IsHireUnlocked(2, out needed));
            Assert.True(Press(() => Player.Instance.Crystals == 0, "ScienceGeneral.SelectBranch 1", "ScienceGeneral.Upgrade"));
            Assert.True(ScienceController.Instance.IsHireUnlocked(2, out needed));
            Assert.False(ScienceController.Instance.IsHireUnlocked(3, out needed));
            Assert.Equal(5, (int)needed.NeedLevel);
        }
    }

    [Fact]
    public void StatScienceAddsAPercentToHeroStats()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Hero hero = Player.Instance.getHero(1);
            int strength = hero.Strength;
            // The first stat upgrade leaves 40 crystals and shows +110 %.
            Assert.True(Press(() => Player.Instance.Crystals == 40, "Interface.OpenScienceSelect", "ScienceTypeCard[3].Press", "StatCard[0].UpgradeStat"));
            Assert.Equal("+110 %", Interface.Instance.StatScienceWindow.GetComponent<StatScienceWindow>().StrSkill.BonusLabel.text);
            Assert.Equal(1, (int)State["science_skill"][0]["progress"]);
            // Strength is scaled by 1.1 and truncated: 37 becomes 40.
            Assert.Equal((int)(strength * 1.1f), hero.Strength);
        }
    }

    [Fact]
    public void ChosenHeroSkillReachesHeroesOfItsType()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Assert.True(Press(() => Player.Instance.Crystals == 40, "Interface.OpenScienceSelect", "ScienceTypeCard[2].Press", "SkillCard[0].BuyCard"));
            Assert.EndsWith("True", Presses.Run("SkillCard[0].Opened"));
            // Choosing the first option makes branch 1's total effect count 1. That gives hero 1 a
            // 0.05 health bonus, while hero 2 gets none.
            Assert.True(Press(() => BalanceController.Instance.GetSkillBranch(1).TotalEffect.GetCount() == 1,
                "SkillCard[0].MakeSelected", "ScienceSkillListNew.OnButtonSelect 1"));
            Assert.Equal(1, (int)State["science_unit"][0]["upgraded"]);
            Assert.EndsWith("True", Presses.Run("SkillCard[0].ButtonUP.Selected"));
            Player.Instance.UpdateHeroParameters();
            Assert.Equal(0.05f, Player.Instance.getHero(1).HealthBonus, 3);
            Assert.Equal(0f, Player.Instance.getHero(2).HealthBonus);
        }
    }

    [Fact]
    public void SpellLevelAndChoiceSetTheSpellStats()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Assert.True(Press(() => Player.Instance.MagicDust == 80, "Interface.OpenScienceSelect", "ScienceTypeCard[0].Press", "BattleScienceWindow.UpgradeScience"));
            Assert.Equal("Lvl: 1", BattleScienceWindow.Instance.LevelLabel.text);
            // SelectRight records choice 2 on the server's first fight science.
            Assert.True(Press(() => (int)State["fight_sciences"][0]["choice"] == 2, "BattleSciencePanel[0].SelectRight"));
            // In battle the right-hand Fireball costs 18 mana and strikes three enemies.
            MainController.Instance.LoadDebugBattle(3, 500);
            Assert.True(EngineHost.RunUntil(() => FightController.FightStarted, 20f));
            FightController.Instance.PauseHeroes(true);
            // Tops the crystal counter up to exactly 18, so the cast must spend all of it and
            // leave 0.
            FightController.Instance.IncreaseCounter(ResType.Crystals, 18 - FightController.Instance.getCounter(ResType.Crystals).Amount);
            Assert.True(Press(() => EngineHost.ActiveObjects(typeof(FireBall)).Count == 3, "MagicSkill[0].Press"));
            Assert.Equal(0, (int)FightController.Instance.getCounter(ResType.Crystals).Amount);
            FightController.Instance.PauseHeroes(false);
            Assert.True(GameRun.FightToEnd());

            // After a scene change the new window opens on the spell with no error; the old one hears no update.
            Assert.True(run.Reload());
            // Console.Error is captured only around the presses and restored before the assertions
            // that read it.
            TextWriter stderr = Console.Error;
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            bool shown = Press(() => BattleScienceWindow.Instance.LevelLabel.text.EndsWith("Lvl: 1"), "Interface.OpenScienceSelect", "ScienceTypeCard[0].Press");
            Console.SetError(stderr);
            Assert.True(shown);
            Assert.DoesNotContain("Exception", errors.ToString());
            Assert.False(GameRun.CallsDestroyed(ServerController.OnScienceUpdate));
        }
    }

    [Fact]
    public void LevelAndPriceRequirementsRefuseAnUpgrade()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Assert.True(Press(() => Player.Instance.Crystals == 30, "Interface.OpenScienceSelect", "ScienceTypeCard[1].Press", "ScienceGeneral.Upgrade"));
            // The next upgrade needs level 5: nothing is sent.
            Assert.False(Press(() => Player.Instance.Crystals != 30, "ScienceGeneral.Upgrade"));
            // The refused second upgrade leaves the server's progress at 1.
            Assert.Equal(1, (int)State["science_common"][0]["progress"]);
            // Too few crystals: the shop opens instead.
            Presses.Run("ScienceGeneral.SelectBranch 3");
            // Branch 3 costs more than the 30 crystals left, so the press opens the resource shop,
            // and no second science record is added.
            Presses.Run("ScienceGeneral.Upgrade");
            Assert.False(Interface.Instance.ScienceGeneralWindow.activeSelf);
            Assert.True(Interface.Instance.ResorceShopWindow.activeSelf);
            Assert.Single((JArray)State["science_common"]);
        }
    }
}
