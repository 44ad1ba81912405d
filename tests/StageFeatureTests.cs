/*
 * Drives the stage features that abilities grant through real play: each test unlocks a stage,
 * adds one ability to that stage's controller, advances simulated time with Step or Until, and
 * then checks spawned objects, status or score. Player waits for a stage's spawn to produce its
 * player controller, and Under lists components of one type beneath that spawn, so assertions see
 * only that stage's objects. GameScene.Set changes a spawn setting, such as its enemy spawn time,
 * before time is advanced. Objects are touched by moving them onto the player, or the player onto
 * them, and then stepping briefly so the contact is handled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The features that abilities bring to a stage, each reached through play.</summary>
public class StageFeatureTests
{
    /// <summary>
    /// Waits up to one second of play for the spawn to create its player, then returns that
    /// controller.
    /// </summary>
    static PlayerController Player(Play play, int id)
    {
        play.Until(() => play.Spawn(id).getPlayerController() != null, 1f);
        return play.Spawn(id).getPlayerController();
    }

    /// <summary>
    /// Searches only beneath stage id's spawn object; the default GetComponentsInChildren skips
    /// inactive children.
    /// </summary>
    static T[] Under<T>(Play play, int id) { return play.Spawn(id).gameObject.GetComponentsInChildren<T>(); }

    [Fact]
    public void CellDivisionDoublesTheGermsAndTheCopiesFollowTheOriginal()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        Player(play, 1);
        // Score and eat count are set high enough for the upgrade screen's evolution to go through
        // before CellDivision is added.
        ScoreManager.instance.addAdsScore(100f);
        play.Stage(1).eatCount = 10;
        play.Click("stage1.upgrade");
        play.Click("upgrade.evolution");
        AbilityManager.instance.getController(1).addAbility(Ability.CellDivision);
        play.Step(0.2f);
        Assert.Equal(2, play.Spawn(1).getPlayerControllerList().Count);
        // The second controller in the list is the copy, and it carries the evolution of 1 reached
        // before the ability was added.
        PlayerController copy = (PlayerController)play.Spawn(1).getPlayerControllerList()[1];
        Assert.True(copy.isDoppelganger);
        Assert.Equal(1, copy.germData.evolution);
    }

    [Fact]
    public void AnArousalPotionComesEveryMinuteAndSetsArousalForLonger()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        GameScene.Set(play.Spawn(1), "specialEnemySpawnRate", 0f);
        AbilityManager.instance.getController(1).addAbility(Ability.ArousalPotion);
        // With no item at 59 s and one within the next 2 s, the potion arrives near the one-minute
        // mark.
        play.Step(59f);
        Assert.Empty(Under<ItemController>(play, 1));
        play.Until(() => Under<ItemController>(play, 1).Any(), 2f);
        // Placing the item on the player and then stepping lets the pickup happen.
        Under<ItemController>(play, 1)[0].transform.position = Player(play, 1).transform.position;
        play.Step(0.2f);
        Assert.Equal(Status.Arousal, StatusManager.instance.getController(1).getCurrentStatus());
        // The stage's status-timer slider maximum shows Arousal set for 60 s.
        Assert.Equal(60f, EngineHost.FindAll<Slider>().First(s => s.name == "stage1.statusTimer").maxValue);
    }

    [Fact]
    public void WithSporeAMushroomGrowsEveryMinuteAndGivesItemsAndAStatus()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        GameScene.Set(play.Spawn(1), "enemySpawnTime", 0f);
        AbilityManager.instance.getController(1).addAbility(Ability.Spore);
        // Allowing up to 61 s gives the first one-minute mushroom time to appear.
        play.Until(() => Under<MushroomController>(play, 1).Any(), 61f);
        Assert.Equal(1, AbilityManager.instance.mushroomCount);

        float before = Play.Score;
        Under<MushroomController>(play, 1)[0].transform.position = Player(play, 1).transform.position;
        play.Step(0.2f);
        Assert.Equal(0, AbilityManager.instance.mushroomCount);
        // This compares by enum order, so any status at or after PoisonousMushroom passes.
        Assert.True(StatusManager.instance.getController(1).getCurrentStatus() >= Status.PoisonousMushroom);
        play.Step(2f);
        // The score must rise within two more seconds of play.
        Assert.True(Play.Score > before);
    }

    [Fact]
    public void RottenTeethComeEveryMinuteAndBurstIntoItemsOnceAllHaveRotted()
    {
        Play play = new Play();
        // Stage 6 is unlocked directly instead of by clicking.
        play.Stage(6).unlockStage(true);
        GameScene.Set(play.Spawn(6), "enemySpawnTime", 0f);
        AbilityManager.instance.getController(6).addAbility(Ability.RottenTooth);
        // The teeth are collected once, before waiting, so later checks follow the same objects.
        ToothController[] teeth = EngineHost.FindAll<ToothController>().ToArray();
        play.Until(() => teeth.All(t => t.gameObject.activeSelf), 61f);

        PlayerController player = Player(play, 6);
        float before = Play.Score;
        // The player visits each tooth in turn with a short step at each, so every tooth is
        // touched.
        foreach (ToothController tooth in teeth)
        {
            player.transform.position = tooth.transform.position;
            play.Step(0.2f);
        }
        // Every tooth is inactive once each has been touched.
        Assert.All(teeth, t => Assert.False(t.gameObject.activeSelf));
        play.Step(2f);
        Assert.True(Play.Score > before);
    }

    [Fact]
    public void AnEggComesEveryMinuteAndAGermThatFertilizesItGetsItems()
    {
        Play play = new Play();
        play.Stage(10).unlockStage(true);
        GameScene.Set(play.Spawn(10), "enemySpawnTime", 0f);
        AbilityManager.instance.getController(10).addAbility(Ability.Ovulation);
        // Single fails the test unless exactly one egg exists.
        OvulationController egg = EngineHost.FindAll<OvulationController>().Single();
        // The egg is ready once its eggBody collider becomes active, within 61 s.
        play.Until(() => EngineHost.FindAll<CircleCollider2D>().Any(c => c.name == "eggBody" && c.gameObject.activeInHierarchy), 61f);

        float before = Play.Score;
        Player(play, 10).transform.position = egg.transform.position;
        play.Step(0.3f);
        // Fertilizing sets the egg's hide trigger and disables eggBody.
        Assert.Equal("hide", egg.GetComponent<Animator>().lastTrigger);
        Assert.False(EngineHost.FindAll<CircleCollider2D>().Single(c => c.name == "eggBody").gameObject.activeSelf);
        play.Step(2f);
        // Either outcome counts: items lying under the spawn or score already gained.
        Assert.True(Under<ItemController>(play, 10).Any() || Play.Score > before);
    }
}
