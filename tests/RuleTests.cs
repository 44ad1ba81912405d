/*
 * Exercises game rules through the Play harness: each test builds a fresh Play and then reads the
 * singleton managers it wires up, such as UpgradeManager, AbilityManager, StatusManager,
 * AdsManager and ReconnectManager. Some tests call manager methods directly, and others drive the
 * UI by clicking named elements and checking the text it shows. Each test constructs Play before
 * touching any manager, because the managers are reached only through their static instance
 * fields. The offline-reward test reopens Play on the same data directory so it can see what the
 * previous session saved.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void UpgradeCostsGrowPastTheTableAndEvolutionEndsAfterIt()
    {
        new Play();
        UpgradeManager u = UpgradeManager.instance;
        Assert.Equal(20f, u.getNeedScoreForUpgrade(0, 0, 2f));
        // Past the table, level 10 asserts 350 × 2 × 1.5 = 1050 and level 11 adds another factor
        // of 1.5 for 1575, so each further level multiplies the cost by 1.5; the trailing 2 is the
        // comparison precision.
        Assert.Equal(350f * 2f * 1.5f, u.getNeedScoreForUpgrade(10, 0, 2f), 2);
        Assert.Equal(350f * 2f * 1.5f * 1.5f, u.getNeedScoreForUpgrade(11, 0, 2f), 2);
        Assert.Equal(100, u.getNeedEatCountForEvolution(3));
        // Evolution 4 lies past the last step, so both the score and eat-count requirements return
        // -1 instead of a cost.
        Assert.Equal(-1f, u.getNeedScoreForEvolution(4, 1f));
        Assert.Equal(-1, u.getNeedEatCountForEvolution(4));
    }

    [Fact]
    public void SaleHalvesUpgradesAndDominantCutsTheEatCountThatEvolutionSpends()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        play.Until(() => play.Spawn(1).getPlayerController() != null, 1f);
        AbilityManager.instance.getController(1).addAbility(Ability.Sale);
        AbilityManager.instance.getController(1).addAbility(Ability.Dominant);
        ScoreManager.instance.addAdsScore(1000f);
        play.Stage(1).eatCount = 8;
        play.Click("stage1.upgrade");
        // Either line ending is accepted, since the shown text may end in \n or \r\n.
        Assert.True(play.Shows("upgrade.sizeCost: 5\n") || play.Shows("upgrade.sizeCost: 5\r\n"));
        // Dominant lowers the eat requirement, so the 8 eaten show against 7 needed.
        Assert.True(play.Shows("upgrade.eat: 8/7"));
        play.Click("upgrade.evolution");
        // Evolving spends the 7 required, leaving 8 − 7 = 1.
        Assert.Equal(1, play.Stage(1).eatCount);
    }

    [Fact]
    public void TheRatePerSecondIsTheScoreOverItsWindow()
    {
        SPSData sps = new SPSData(30);
        sps.initSps(5f);
        Assert.Equal(5f, sps.getSps(), 1);
        sps.addSpsData(150f);
        // Adding 150 over the 30-wide window raises the rate from 5 to 10, which matches 5 + 150 /
        // 30.
        Assert.Equal(10f, sps.getSps(), 1);
    }

    [Fact]
    public void AbilitiesAreDrawnFromTheLevelsPoolWithoutRepeatsThenTheStagesUniqueOne()
    {
        new Play();
        AbilityController c = AbilityManager.instance.getController(3);
        for (int i = 0; i < 14; i++) AbilityManager.instance.addRandomAbility(3, 1);
        Ability[] held = c.getAbilityList().Cast<Ability>().ToArray();
        // Fourteen level-1 draws give 13 distinct abilities, all of level 1, so the pool yields no
        // repeats.
        Assert.Equal(13, held.Distinct().Count());
        Assert.All(held, a => Assert.Equal(1, AbilityManager.instance.getAbilityLevel(a)));
        // A level-4 draw for stage 3 gives that stage's unique ability, Anthrax.
        AbilityManager.instance.addRandomAbility(3, 4);
        Assert.True(c.hasAbility(Ability.Anthrax));
    }

    [Fact]
    public void BufferLengthensBuffsAndResistanceShortensTheOtherStatuses()
    {
        new Play();
        StatusController s = StatusManager.instance.getController(1);
        AbilityManager.instance.getController(1).addAbility(Ability.Buffer);
        Assert.Equal(45f, s.getDuration(Status.Haste));
        // With Buffer alone, Haste reads 45 while Web stays at 30.
        Assert.Equal(30f, s.getDuration(Status.Web));
        AbilityManager.instance.getController(1).addAbility(Ability.Resistance);
        // Resistance halves Web to 15 and leaves the buff Haste at 45.
        Assert.Equal(15f, s.getDuration(Status.Web));
        Assert.Equal(45f, s.getDuration(Status.Haste));
    }

    [Fact]
    public void EachUnlockedStageWithAdvertiserLengthensAdRewardsAndShortensTheirCooldown()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        AbilityManager.instance.getController(1).addAbility(Ability.Advertiser);
        AbilityManager.instance.getController(2).addAbility(Ability.Advertiser);
        play.Click("ads.speed");
        Assert.Equal(310f, AdsManager.instance.getRewardDuration(AdsCategory.SPEED));
        // A range is checked instead of an exact value to allow for float rounding in the
        // cooldown.
        Assert.InRange(AdsManager.instance.getAdsCooldown(AdsCategory.SPEED), 588f, 590f);
    }

    [Fact]
    public void TheOfflineRewardIsRefusedWhenTheClockWasSetBackOrJumpsAhead()
    {
        Play play = new Play();
        Application.Quit();
        // A last-played time one hour ahead of now is written straight into the saved row before
        // the game reopens.
        play.Sql("UPDATE USER SET sps=1, last_game_time='" + DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") + "'");
        play = new Play(play.dir);
        Assert.True(ReconnectManager.instance.isCheating);
        Assert.False(play.Shows("reconnect.score"));
        Application.Quit();
        // Once the reward is refused, the saved time is reset to the minimum date.
        Assert.Equal("0001-01-01 00:00:00", play.Sql("select last_game_time from USER"));

        play.Sql("UPDATE USER SET last_game_time='" + DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss") + "'");
        play = new Play(play.dir);
        play.Click("reconnect.take");
        // The clock is set back while the engine is paused, so the check made on resume must catch
        // it.
        EngineHost.Pause(true);
        play.Sql("UPDATE USER SET last_game_time='" + DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss") + "'");
        EngineHost.Pause(false);
        play.Step(0.2f);
        Assert.True(ReconnectManager.instance.isCheating);
        Assert.False(play.Shows("reconnect.score"));
    }
}
