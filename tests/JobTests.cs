/*
 * Tests the game end to end through the Play helper: it clicks named buttons, steps frames, reads
 * the screen text and queries the save database, and each feature is judged by what the player
 * would see or what gets saved. The tests read shared singletons such as ScoreManager.instance and
 * the static Play.Score, so each test makes a new Play before it touches them. Restart, or a new
 * Play on the same folder, checks what a save and reload keep. GameScene.Set changes private
 * timers or rates of a spawner so that slow events come soon.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Toast.Gamebase;
using UnityEngine;
using Xunit;

/// <summary>One short test for each job, through the game as the host joins it.</summary>
public class JobTests
{
    [Fact]
    public void StartsOnAnEmptyDatabaseSavesOnPauseAndQuitAndRestores()
    {
        Play play = new Play();
        Assert.Equal(0f, Play.Score);
        Assert.Equal(1L, play.Sql("select count(*) from USER"));
        play.Click("stage1.unlock");
        ScoreManager.instance.addAdsScore(123.5f);
        // The current culture is switched to German during the save, so a number written with the
        // current culture would come out as 123,5 and fail the read-back. The finally block
        // restores the culture so that no other test runs under it.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { EngineHost.Pause(true); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(123.5, Convert.ToDouble(play.Sql("select score from USER")));
        Assert.Equal(1L, play.Sql("select last_unlocked_stage from USER"));
        // Unpauses the game before playing on, as a device resuming the app would.
        EngineHost.Pause(false);

        play.Stage(1).addEatCount();
        AbilityManager.instance.getController(1).addAbility(Ability.Rider);
        play = play.Restart();
        Assert.True(play.Stage(1).isUnlockStage);
        Assert.Equal(1, play.Stage(1).eatCount);
        Assert.Equal(123.5f, Play.Score);
        Assert.True(AbilityManager.instance.getController(1).hasAbility(Ability.Rider));
    }

    [Fact]
    public void UpgradesAVersionZeroDatabase()
    {
        // A fresh folder under the temp path, so that no save from another test is found there.
        string dir = Path.Combine(Path.GetTempPath(), "germs-" + Guid.NewGuid().ToString("N"));
        // Writes a version 0 save before the game ever opens the folder. Its USER table has no
        // evaluation column, so the game must upgrade the schema while keeping the score, the eat
        // count and the size level.
        Play.Sql(dir, "CREATE TABLE DB (ver INTEGER); INSERT INTO DB VALUES (0);"
            + "CREATE TABLE USER (id TEXT, last_unlocked_stage INTEGER, guide_step INTEGER, ad_score_remain_time REAL, ad_speed_remain_time REAL,"
            + " score REAL, sps REAL, mag REAL, last_game_time TEXT, lang INTEGER, sound INTEGER);"
            + "INSERT INTO USER VALUES ('old', 1, 6, 0, 0, 500, 0, 0, '0001-01-01 00:00:00', 0, 1);"
            + "CREATE TABLE STAGE (id INTEGER, sps REAL, size_level INTEGER, speed_level INTEGER, attack_level INTEGER, score_level INTEGER, eat INTEGER, germ_evolution INTEGER);"
            + "INSERT INTO STAGE VALUES (1, 0, 2, 0, 0, 0, 5, 0);");
        Play play = new Play(dir);
        Assert.Equal(2L, play.Sql("select ver from DB"));
        Assert.Equal(0L, play.Sql("select evaluation from USER"));
        Assert.Equal(500f, Play.Score);
        Assert.Equal(5, play.Stage(1).eatCount);
        play.Until(() => play.Spawn(1).getPlayerController() != null, 1f);
        // The player germ is built from the STAGE row, so size_level 2 from the old save must
        // reach its germData.
        Assert.Equal(2, play.Spawn(1).getPlayerController().germData.sizeLevel);
    }

    [Fact]
    public void UnlockIsRefusedWithoutTheScoreThenSpendsIt()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        play.View(2);
        // Stage 2 cannot be bought with the score at 0 after the free stage 1 unlock, so the click
        // is refused and the stage stays locked.
        Assert.False(GameScene.Click("stage2.unlock"));
        Assert.False(play.Stage(2).isUnlockStage);

        ScoreManager.instance.addAdsScore(250f);
        float before = Play.Score;
        play.Click("stage2.unlock");
        Assert.True(play.Stage(2).isUnlockStage);
        // The stage 2 unlock costs exactly 200: from 250 plus anything earned, the score drops by
        // 200.
        Assert.Equal(before - 200f, Play.Score);
    }

    [Fact]
    public void GermsEatAndTheScoreAndEatCountRise()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        // Gives the germs up to 60 seconds of game time to eat three times; the score then holds
        // at least 3, and a positive score rate and a floating "+" text must show.
        play.Until(() => play.Stage(1).eatCount >= 3, 60f);
        Assert.True(Play.Score >= 3f);
        Assert.True(ScoreManager.instance.getSps(1) > 0f);
        Assert.True(play.Shows("floatingText: +"));
    }

    [Fact]
    public void BossesStopTheSpawningTakeTapsAndSplitWhenBeaten()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        // Brings the boss forward to 5 seconds so that the wait below stays short.
        GameScene.Set(play.Spawn(1), "bossSpawnTime", 5f);
        play.Until(() => play.Spawn(1).getBossList().Count > 0, 10f);
        // No ordinary enemies may remain or spawn while a boss is alive.
        Assert.Empty(play.Spawn(1).getEnemyList());

        BossController boss = (BossController)play.Spawn(1).getBossList()[0];
        // Turns the boss's world offset from the camera into screen pixels, the reverse of
        // Camera.ScreenToWorldPoint. With size 5 and a 540 by 960 screen, the view is 10 units
        // high and 5.625 wide, so a boss 1 unit right of the camera sits at (1 / 5.625 + 0.5) *
        // 540, about 366 pixels.
        Vector3 p = boss.transform.position - Camera.main.transform.position;
        float height = Camera.main.orthographicSize * 2f;
        Input.mousePosition = new Vector3((p.x / (height * Camera.main.aspect) + 0.5f) * Screen.width, (p.y / height + 0.5f) * Screen.height, 0f);
        // A mouse release for a single frame counts as a tap at that point; the boss loses 0.5 and
        // shows it as a floating text.
        EngineHost.mouseUp = true;
        EngineHost.Step(Play.FRAME);
        Assert.True(play.Shows("floatingText: -0.5"));

        play.Until(() => play.Spawn(1).getBossList().Count == 0, 120f);
        int eaten = play.Stage(1).eatCount;
        play.Step(1.1f);
        // After the boss dies, the enemies it split into are either still alive or already eaten,
        // so the two together must reach 3.
        Assert.True(play.Spawn(1).getEnemyList().Count + play.Stage(1).eatCount - eaten >= 3);
        Assert.Equal(1, play.Stage(1).getBossLevel());
    }

    [Fact]
    public void UpgradeAndEvolutionSpendTheCostsRaiseTheStatsAndGrantAbilities()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        play.Until(() => play.Spawn(1).getPlayerController() != null, 1f);
        PlayerController player = play.Spawn(1).getPlayerController();
        ScoreManager.instance.addAdsScore(100000f);
        play.Click("stage1.upgrade");
        float before = Play.Score;
        play.Click("upgrade.size");
        // The first size upgrade costs 10 and raises the size from 1 to 1.1.
        Assert.Equal(before - 10f, Play.Score);
        Assert.Equal(1.1f, player.germData.size, 3);
        // Evolution is refused while the eat count is 0, below the first threshold of 10.
        Assert.False(GameScene.Click("upgrade.evolution"));

        // Eat counts and score costs for evolutions 1 to 4, taken in order.
        int[] eat = { 10, 25, 50, 100 };
        float[] cost = { 50, 500, 5000, 50000 };
        for (int evo = 1; evo <= 4; evo++)
        {
            play.Stage(1).eatCount = eat[evo - 1];
            // Read before the click, so it tells whether Dominant was held before this evolution.
            bool dominant = AbilityManager.instance.getController(1).hasAbility(Ability.Dominant);
            play.Click("stage1.upgrade");
            before = Play.Score;
            play.Click("upgrade.evolution");
            Assert.Equal(evo, player.germData.evolution);
            Assert.Equal(before - cost[evo - 1], Play.Score);
            // With Dominant, 30% of the eat count is kept, cut to an integer: 25 * 0.3 gives 7;
            // without it the count resets to 0.
            Assert.Equal(dominant ? (int)(eat[evo - 1] * 0.3f) : 0, play.Stage(1).eatCount);
            Assert.Equal(evo, AbilityManager.instance.getController(1).getAbilityList().Count);
        }
        Ability[] held = AbilityManager.instance.getController(1).getAbilityList().Cast<Ability>().ToArray();
        // The first three abilities stand at levels 1, 2 and 3, and the fourth is CellDivision at
        // level 0.
        Assert.Equal(new[] { 1, 2, 3, 0 }, held.Select(AbilityManager.instance.getAbilityLevel));
        Assert.Equal(Ability.CellDivision, held[3]);
        Assert.True(play.Shows("upgrade.evolutionText: Maximum"));
    }

    [Fact]
    public void AnAbilityShowsItsIconAndItsTooltip()
    {
        Play play = new Play();
        // A bracketed name asks whether that button is shown; a stage with no abilities shows no
        // icon.
        Assert.False(play.Shows("[stage1.ability1]"));
        AbilityManager.instance.getController(1).addAbility(Ability.Collector);
        Assert.True(play.Shows("[stage1.ability1]"));
        Assert.False(play.Shows("[stage1.ability2]"));

        play.Click("stage1.ability1");
        Assert.True(play.Shows("stage1.tooltipTitle: Collector (Super germ)"));
        Assert.True(play.Shows("stage1.tooltipExp: Special germs come 1.5 times as often."));
        play.Click("stage1.tooltip");
        Assert.False(play.Shows("stage1.tooltipTitle"));
    }

    [Fact]
    public void ASpecialEnemySetsAStatusThatShowsAndRunsOut()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        StatusController status = StatusManager.instance.getController(1);
        // Rate 1 makes every enemy special, so a status comes soon; rate 0 afterwards stops a new
        // status from replacing it before it runs out.
        GameScene.Set(play.Spawn(1), "specialEnemySpawnRate", 1f);
        play.Until(() => status.getCurrentStatus() != Status.None, 60f);
        GameScene.Set(play.Spawn(1), "specialEnemySpawnRate", 0f);
        Assert.True(play.Shows("stage1.status: " + StatusManager.instance.getTitle(status.getCurrentStatus())));

        play.Until(() => status.getCurrentStatus() == Status.None, 60f);
        Assert.False(play.Shows("stage1.status:"));
    }

    [Fact]
    public void TheScoreRateAndBonusTextsFollowTheScore()
    {
        Play play = new Play();
        ScoreManager.instance.addAdsScore(1234.4f);
        // 1234.4 is shown rounded down with a thousands separator. The empty magnification line is
        // accepted with either line ending, since the newline differs between platforms.
        Assert.True(play.Shows("score: 1,234"));
        Assert.True(play.Shows("magnification: \n") || play.Shows("magnification: \r\n"));
        play.Click("ads.score");
        Assert.True(play.Shows("magnification: (+100%)"));
        play.Click("stage1.unlock");
        play.Until(() => play.Stage(1).eatCount > 0, 60f);
        play.Step(1f);
        // After a second of eating, the rate must read between +0.1 and +0.9 per second.
        Assert.Matches(@"stage1\.sps: \+0\.[1-9]/s", GameScene.Screen());
    }

    [Fact]
    public void AdRewardsRunAndTheirButtonsCoolDown()
    {
        Play play = new Play();
        play.Click("ads.speed");
        // A speed ad gives 300 seconds, and its button stays refused while that reward runs.
        Assert.Equal(300f, AdsManager.instance.getRewardDuration(AdsCategory.SPEED));
        Assert.False(GameScene.Click("ads.speed"));
        play.Step(10f);
        // 300 - 10 seconds leaves 290, shown as 04:50; 04:49 is also accepted, since the last
        // frame can cross the second boundary.
        Assert.True(play.Shows("ads.speedTime: 04:50") || play.Shows("ads.speedTime: 04:49"));

        play.Click("stage1.unlock");
        play.Until(() => AdsManager.instance.getPlusScore() > 0f, 60f);
        play.Step(1.1f);
        float before = Play.Score, plus = AdsManager.instance.getPlusScore();
        play.Click("ads.plus");
        // Taking the plus reward adds exactly the offered amount, and the button then stays
        // refused.
        Assert.Equal(before + plus, Play.Score);
        Assert.False(GameScene.Click("ads.plus"));
    }

    [Fact]
    public void APurchaseGrantsNothingUnpaidAndTheHoursAndThanksWhenPaid()
    {
        Play play = new Play();
        play.Click("donation");
        play.Click("donation.1h");
        // With the default answer of unpaid, the 1-hour purchase gives no reward time and no
        // thank-you panel.
        Assert.Equal(0f, AdsManager.instance.getRewardDuration(AdsCategory.SCORE));
        Assert.False(play.Shows("[thankyou.close]"));

        Gamebase.Purchase.AnswerPaidForTest(true);
        // The paid answer is switched off again in finally, so that no other test sees paid
        // purchases.
        try { play.Click("donation.10h"); }
        finally { Gamebase.Purchase.AnswerPaidForTest(false); }
        // Ten hours are 36000 seconds, given to both the score and the speed rewards.
        Assert.Equal(36000f, AdsManager.instance.getRewardDuration(AdsCategory.SCORE));
        Assert.Equal(36000f, AdsManager.instance.getRewardDuration(AdsCategory.SPEED));
        Assert.True(play.Shows("[thankyou.close]"));
    }

    [Fact]
    public void TheOfflineRewardOpensDoublesOnceAndPays()
    {
        Play play = new Play();
        // Quitting saves the game; the row is then changed to a rate of 1 per second and a last
        // play time an hour ago, in the same text format as the saved column.
        Application.Quit();
        play.Sql("UPDATE USER SET sps=1, last_game_time='" + DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss") + "'");
        play = new Play(play.dir);
        // An hour at 1 per second is 3600, and the first offer is half of that, 1,800; the last
        // digit is left open for the seconds that pass between the write and the read.
        Assert.Matches(@"reconnect\.score: \+1,80\d", GameScene.Screen());
        play.Click("reconnect.double");
        Assert.Matches(@"reconnect\.score: \+3,60\d", GameScene.Screen());
        Assert.False(GameScene.Click("reconnect.double"));

        float before = Play.Score;
        play.Click("reconnect.take");
        // The doubled 3600 is paid, with up to 10 more for the seconds that went by.
        Assert.InRange(Play.Score - before, 3600f, 3610f);
        Assert.False(play.Shows("reconnect.score"));
    }

    [Fact]
    public void TranscendenceResetsEveryStageOnceAllAreUnlocked()
    {
        Play play = new Play();
        play.Click("transcendence");
        Assert.True(play.Shows("transcendence.info: Every stage is locked again"));
        // Confirming is refused while any stage is still locked.
        Assert.False(GameScene.Click("transcendence.confirm"));
        play.Click("transcendence.close");

        // 1e12 is enough to buy every stage; each stage is brought into view before its unlock is
        // clicked.
        ScoreManager.instance.addAdsScore(1e12f);
        for (int id = 1; id <= GameScene.STAGES; id++)
        {
            play.View(id);
            play.Click("stage" + id + ".unlock");
        }
        play.Click("transcendence");
        GameScene.Set(play.Spawn(1), "enemySpawnElapsedTime", 1.95f);
        play.Click("transcendence.confirm");
        Assert.All(Enumerable.Range(1, GameScene.STAGES), id => Assert.False(play.Stage(id).isUnlockStage));
        // After the reset every stage is locked, the score is back to 10, and the STAGE table is
        // empty.
        Assert.Equal(10f, Play.Score);
        Assert.Equal(0L, play.Sql("select last_unlocked_stage from USER"));
        Assert.Equal(0L, play.Sql("select count(*) from STAGE"));

        play.View(1);
        play.Click("stage1.unlock");
        EngineHost.Step(Play.FRAME);
        // Stage 1 can be unlocked again, and its player germ exists one frame later.
        Assert.NotNull(play.Spawn(1).getPlayerController());
    }

    [Fact]
    public void TheRatingPromptShowsUntilRated()
    {
        Play play = new Play();
        play.Click("settings");
        play.Click("settings.rate");
        // Closing the prompt does not rate the game, so the prompt must open again on the next
        // click.
        play.Click("evaluation.close");
        play.Click("settings.rate");
        play.Click("evaluation.rate");
        // Rating gives a 600-second speed reward, and the prompt no longer offers to rate; the
        // flag is saved as 1.
        Assert.Equal(600f, AdsManager.instance.getRewardDuration(AdsCategory.SPEED));
        play.Click("settings.rate");
        Assert.False(play.Shows("[evaluation.rate]"));
        Assert.Equal(1L, play.Sql("select evaluation from USER"));
    }

    [Fact]
    public void TheLanguageSwitchesAndSurvivesANewStart()
    {
        Play play = new Play();
        play.Click("settings");
        Assert.True(play.Shows("settingsPanel.label: Settings"));
        play.Click("settings.korean");
        // The label and a stage title switch to Korean, and the title stays Korean after a
        // restart, so the language is saved.
        Assert.True(play.Shows("settingsPanel.label: 설정"));
        Assert.True(play.Shows("stage1.title: 페트리 접시"));
        play = play.Restart();
        Assert.True(play.Shows("stage1.title: 페트리 접시"));
    }

    [Fact]
    public void SoundSwitchesOffAndOnAndTheBossMusicFollowsTheBossPhase()
    {
        Play play = new Play();
        AudioSource bgm = SoundManager.instance.GetComponent<AudioSource>();
        Assert.True(bgm.isPlaying);
        play.Click("settings");
        play.Click("settings.sound");
        Assert.False(bgm.isPlaying);
        play = play.Restart();
        Assert.False(SoundManager.instance.isSoundOn);
        play.Click("settings");
        play.Click("settings.sound");
        // The AudioSource is looked up again because the restart rebuilt the scene.
        bgm = SoundManager.instance.GetComponent<AudioSource>();
        Assert.True(bgm.isPlaying);

        ScoreManager.instance.addAdsScore(200f);
        play.Click("stage1.unlock");
        play.View(2);
        play.Click("stage2.unlock");
        // Both stages spawn a boss within a second, so the boss music starts.
        GameScene.Set(play.Spawn(1), "bossSpawnTime", 1f);
        GameScene.Set(play.Spawn(2), "bossSpawnTime", 1f);
        play.Until(() => play.Spawn(1).getBossList().Count > 0 && play.Spawn(2).getBossList().Count > 0, 5f);
        Assert.Equal("bgmBoss", bgm.clip.name);
        ((BossController)play.Spawn(1).getBossList()[0]).onHit(1000f);
        // One boss is beaten while the other lives, so the boss music stays; it returns to bgm
        // only when no boss is left.
        Assert.Equal("bgmBoss", bgm.clip.name);
        ((BossController)play.Spawn(2).getBossList()[0]).onHit(1000f);
        Assert.Equal("bgm", bgm.clip.name);
    }

    [Fact]
    public void TheGuideWalksThroughItsSteps()
    {
        Play play = new Play();
        Assert.False(play.Shows("[guide0.ok]"));
        play.Click("stage1.unlock");
        // Short steps let the guide panels change between the clicks; the guide reaches step 3,
        // and the step is saved across the restart.
        play.Step(0.2f);
        play.Click("guide0.ok");
        ScoreManager.instance.addAdsScore(10f);
        play.Step(0.2f);
        Assert.True(play.Shows("[guide1.ok]"));
        play.Click("stage1.upgrade");
        play.Step(0.2f);
        Assert.False(play.Shows("[guide1.ok]"));
        play.Click("upgrade.close");
        play.Step(0.2f);
        play.Click("guide2.ok");
        play.Until(() => play.Shows("[guide3.ok]"), 60f);
        play = play.Restart();
        Assert.Equal(3L, play.Sql("select guide_step from USER"));
    }

    [Fact]
    public void TheBackKeyClosesTheOpenPanelElseAsksToQuit()
    {
        Play play = new Play();
        play.Click("settings");
        // Escape closes the open settings panel first; with nothing open it shows the quit prompt,
        // and a second Escape closes it.
        play.Escape();
        Assert.False(play.Shows("[settings.close]"));
        play.Escape();
        Assert.True(play.Shows("[quit.yes]"));
        play.Escape();
        Assert.False(play.Shows("[quit.yes]"));
        play.Escape();
        play.Click("quit.yes");
        Assert.True(EngineHost.quitting);
    }

    [Fact]
    public void ADragMovesTheCameraAndOnlyStagesInViewShowTheirGerms()
    {
        Play play = new Play();
        play.Click("stage1.unlock");
        play.Until(() => play.Spawn(1).getPlayerController() != null, 1f);
        Assert.True(play.Spawn(1).getPlayerController().goBodyCluster.activeSelf);
        Assert.False(play.Stage(2).isVisible);

        // Dragging by a whole screen height moves the view from stage 1 to stage 2. The hidden
        // stage's germ body is switched off, and its floating texts are not shown.
        play.Drag(-Screen.height);
        Assert.True(play.Stage(2).isVisible);
        Assert.False(play.Stage(1).isVisible);
        Assert.False(play.Spawn(1).getPlayerController().goBodyCluster.activeSelf);
        play.Stage(1).addFloatingText(Vector3.zero, "hidden");
        Assert.False(play.Shows("floatingText: hidden"));

        // A drag far past the top stops the camera at y 0.
        play.Drag(Screen.height * 5);
        Assert.Equal(0f, Camera.main.transform.position.y);
    }
}
