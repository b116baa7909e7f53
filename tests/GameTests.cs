/*
 * Drives the whole program through Program.Command, the same typed commands a player types, and
 * checks the scene objects, the stored PlayerPrefs and the captured console lines that the stubs
 * print for ads and sounds. Every test starts from empty prefs and a fresh console capture, and
 * most begin with Program.Boot or Play, so StartScene is rebuilt. Parallel runs are turned off
 * because the engine, the script instances, the prefs file and Console.Out are all shared statics.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as example/Program.cs does and types its commands; first one test for each thing
/// the menus and panels do, then the rules that those rest on.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects every Console.WriteLine once the constructor redirects output, so tests can search
    /// it for the "ads:" and "sound:" lines.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // xUnit builds a new instance for each test, so prefs and the file behind them are wiped
        // before every test.
        PlayerPrefs.DeleteAll();
        // Tests that cut the network change this static; restoring it here keeps them from
        // affecting the next test.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Console.SetOut(output);
    }

    static UIManager UI => UIManager.instance;

    static void Type(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    /// <summary>
    /// The wait of 6 seconds gives the level load 360 frames.
    /// </summary>
    static void Pick(int level) => Type("click OnPlay", "click OnLevelSelect Level" + level, "wait 6");

    static void Play(int level)
    {
        Program.Boot();
        Pick(level);
    }

    /// <summary>
    /// The score is set first so OnGameComplete sees it; the wait of 3 seconds runs 180 frames.
    /// </summary>
    static void Complete(int score) => Type("score " + score, "click OnGameComplete", "wait 3");

    static bool Shown(Component part) => part.gameObject.activeSelf;

    /// <summary>
    /// Child 1 is the Lock object that BuildStartScene adds to each level button.
    /// </summary>
    static bool Locked(int level) => UI.Levels[level - 1].transform.GetChild(1).gameObject.activeSelf;

    /// <summary>
    /// A star counts as lit only when its Fill is shown and has grown past scale zero.
    /// </summary>
    static int LitStars() => LevelComplete.instance.stars.Select(star => star.transform.GetChild(0))
        .Count(fill => fill.gameObject.activeSelf && fill.localScale.x > 0);

    [Fact]
    public void StartUpUnlocksLevelOneSetsSoundAndAsksForAds()
    {
        Program.Boot();
        // With prefs empty, only level 1 is unlocked.
        Assert.False(Locked(1));
        Assert.True(Locked(2));
        Assert.Equal("ON", PlayerPrefs.GetString("SOUND"));
        foreach (string ad in new[] { "StartApp splash", "banner at top", "Unity ad", "StartApp ad loaded" })
        {
            Assert.Contains("ads: " + ad, output.ToString());
        }
    }

    [Fact]
    public void PlayOpensLevelSelection()
    {
        Program.Boot();
        Type("click OnPlay", "wait 2");
        Assert.False(UI.home.activeSelf);
        Assert.True(Shown(UI.levelPanel));
        // After 120 frames the one-second tweens have reached their end points: the level panel at
        // its to of zero, the home panel at its to of y 1000 and the play button back at its from
        // of x -1000.
        Assert.Equal(0, UI.levelPanel.transform.localPosition.y);
        Assert.Equal(1000, UI.homePanel.transform.localPosition.y);
        Assert.Equal(-1000, UI.play.localPosition.x);
        Assert.Contains("ads: interstitial", output.ToString());
    }

    [Fact]
    public void ArrowsTurnLevelPagesAndHideAtTheEnds()
    {
        Program.Boot();
        Type("click OnPlay", "click OnRightArrow", "wait 1");
        // The spring closes 8/60 of the remaining gap each frame, so from 1000 away the gap drops
        // below 1 after 49 frames, inside the 60 of "wait 1".
        Assert.Equal(-1000, UI.levelScrollView.transform.localPosition.x);
        Assert.True(Shown(UI.leftArrow) && Shown(UI.rightArrow));
        Type("click OnRightArrow", "wait 1");
        Assert.Equal(-2000, UI.levelScrollView.transform.localPosition.x);
        Assert.False(Shown(UI.rightArrow));
        Type("click OnLeftArrow", "click OnLeftArrow", "wait 1");
        Assert.Equal(0, UI.levelScrollView.transform.localPosition.x);
        Assert.False(Shown(UI.leftArrow));
        Assert.True(Shown(UI.rightArrow));
    }

    [Fact]
    public void PickedLevelLoadsIntoTheInGamePanel()
    {
        Program.Boot();
        Type("click OnPlay", "click OnLevelSelect Level1");
        // Checked before any wait, so the loading panel shows in the same frame as the click.
        Assert.True(Shown(UI.loadingpanel));
        Type("wait 6");
        Assert.Equal("Level1", Application.loadedLevelName);
        Assert.Equal(1, UI.loadingSlider.value);
        Assert.False(Shown(UI.loadingpanel) || Shown(UI.mainPanel));
        Assert.True(Shown(UI.inGamePlayPanel) && Shown(UI.instructionPanel));
        Assert.Equal("Level 1", UI.levelDisplay.text);
        // The 10 is coinsPerLevel[0] from BuildStartScene.
        Assert.Equal("0/10", UI.collectedCoins.text);
        Assert.Equal("0", UI.scoreDisplay.text);
        Assert.True(UIManager.isGameStart);
        Assert.Contains("sound: EngineSound", output.ToString());
    }

    [Fact]
    public void ScoreLabelFollowsTheRide()
    {
        Play(1);
        Type("score 250");
        Assert.Equal("250", UI.scoreDisplay.text);
    }

    [Fact]
    public void PauseNearlyStopsTimeAndContinueGivesItBack()
    {
        Play(1);
        Type("click OnPause");
        // The scale is nearly zero rather than zero, so frames still run with a tiny deltaTime.
        Assert.True(Time.timeScale < 0.001f);
        Assert.True(Shown(UI.pausePanel));
        Assert.False(Shown(UI.inGamePlayPanel));
        Type("click OnContinue");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown(UI.pausePanel));
        Assert.True(Shown(UI.inGamePlayPanel));
    }

    [Fact]
    public void LevelCompleteCountsTheScoreLightsStarsAndSaves()
    {
        Play(1);
        Complete(1700);
        Assert.False(Shown(UI.inGamePlayPanel));
        Assert.Equal(1, UI.levelCompletePanel.alpha);
        Assert.Equal("1700", LevelComplete.instance.score.text);
        // 1700 is above every star threshold, so all three stars light and three StarSound lines
        // are printed; splitting on that text gives one more piece than there are matches.
        Assert.Equal(3, LitStars());
        Assert.Equal(3, output.ToString().Split("sound: StarSound").Length - 1);
        Assert.Equal(3, PlayerPrefs.GetInt("Level1"));
        // Completing level 1 while the reached level is 1 moves it to 2.
        Assert.Equal(2, PlayerPrefs.GetInt("LevelCompleted"));
        Assert.True(UI.NextlevelButton.activeSelf);
    }

    [Fact]
    public void NextLevelResetsStarsAndLoadsTheNext()
    {
        Play(1);
        Complete(1700);
        Type("click OnNextLevel", "wait 6");
        Assert.Equal("Level2", Application.loadedLevelName);
        Assert.Equal("Level 2", UI.levelDisplay.text);
        // The 11 is coinsPerLevel[1].
        Assert.Equal("0/11", UI.collectedCoins.text);
        Assert.Equal(0, UI.levelCompletePanel.alpha);
        Assert.Equal(0, LitStars());
        Assert.True(Shown(UI.inGamePlayPanel));
    }

    [Fact]
    public void GameOverThenRepositionPutsTheBikeBack()
    {
        Play(1);
        Type("click OnGameOver");
        Assert.True(Shown(UI.gameOverPanel));
        Assert.False(Shown(UI.inGamePlayPanel));
        Type("click OnRepos");
        Assert.False(BikeController.instance.characterRagdoll.activeSelf);
        Assert.Equal(UI.newBikePos.ToString(), BikeController.instance.transform.localPosition.ToString());
        Assert.True(UI.isRepositionedBike);
        Assert.False(UIManager.isGameStart);
        // 42 frames pass before the ride counts as started again.
        Type("wait 0.7");
        Assert.True(UIManager.isGameStart);
    }

    [Fact]
    public void ReplayFadesInReloadsAndFadesOut()
    {
        Play(1);
        Type("click OnGameOver", "click OnReplay", "wait 1");
        Assert.Equal(1, UI.fadepanel.alpha);
        Assert.False(Shown(UI.inGamePlayPanel));
        Type("wait 2");
        // After 180 frames in all, the fade has gone in and out again.
        Assert.Equal(0, UI.fadepanel.alpha);
        Assert.True(Shown(UI.inGamePlayPanel));
    }

    [Theory]
    [InlineData("OnBack", true)]
    [InlineData("OnMenu", true)]
    [InlineData("OnReset", false)]
    public void BackToTheMenuBuildsStartSceneAfresh(string handler, bool fromPause)
    {
        Play(1);
        UIManager inGame = UI;
        if (fromPause)
        {
            Type("click OnPause");
        }
        Type("click " + handler);
        Assert.Equal("StartScene", Application.loadedLevelName);
        // NotSame shows that UIManager.instance is a new object from the rebuilt StartScene, not
        // the one from before.
        Assert.NotSame(inGame, UI);
        // Loading a scene leaves Time.timeScale alone, so the 1 here, after leaving a pause, is
        // set by the handler.
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown(UI.homePanel));
    }

    [Fact]
    public void SettingsShowAndHideAndStoreTheSound()
    {
        Program.Boot();
        Type("click OnSetting");
        Assert.True(UI.setting.activeSelf);
        Assert.False(UI.home.activeSelf);
        // The third word makes the OFF button UIButton.current while the handler runs.
        Type("click OnSoundOnOff OFF");
        Assert.Equal("OFF", PlayerPrefs.GetString("SOUND"));
        Type("click OnSoundOnOff ON", "click OnSettingBack");
        Assert.Equal("ON", PlayerPrefs.GetString("SOUND"));
        Assert.False(UI.setting.activeSelf);
        Assert.True(UI.home.activeSelf);
    }

    [Fact]
    public void BikeShopSlidesOneBikeAtATime()
    {
        Program.Boot();
        Type("click OnupGrade");
        Assert.True(Shown(UI.bikeSelectionPanel));
        Assert.False(Shown(UI.homePanel) || Shown(UI.bikeLeftArrow));
        // Two clicks then 90 frames; the second bike has slid to x 0.
        Type("click OnRightArrowBike", "click OnRightArrowBike", "wait 1.5");
        Assert.Equal(0, UI.Bikes[1].localPosition.x);
        Assert.True(Shown(UI.bikeLeftArrow) && Shown(UI.bikeRightArrow));
        Type("click OnRightArrowBike", "wait 1.5");
        Assert.Equal(0, UI.Bikes[2].localPosition.x);
        Assert.False(Shown(UI.bikeRightArrow));
        Type("click OnSelectBike");
        Assert.True(Shown(UI.homePanel));
        Assert.False(Shown(UI.bikeSelectionPanel));
    }

    [Fact]
    public void BackKeyPausesContinuesGoesBackAndQuits()
    {
        Play(1);
        Type("key Escape");
        Assert.True(Shown(UI.pausePanel));
        Assert.Equal("Level1", Application.loadedLevelName);
        // 66 frames pass between key presses.
        Type("wait 1.1", "key Escape");
        Assert.False(Shown(UI.pausePanel));
        Assert.Equal(1, Time.timeScale);
        Type("key Escape", "wait 1.1", "click OnContinue", "key Escape");
        Assert.True(Shown(UI.pausePanel));
        Assert.False(Engine.quit);
        // Booting again mid-test starts a new player, and StartScene is rebuilt.
        Program.Boot();
        Type("click loadlevel1", "key Escape");
        Assert.Equal("StartScene", Application.loadedLevelName);
        Assert.False(Engine.quit);
        Type("click OnSetting", "key Escape");
        Assert.False(UI.setting.activeSelf);
        // Escape in the start scene closes the settings and quits in one press.
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LoadLevel1LoadsTheFirstLevel()
    {
        Program.Boot();
        Type("click loadlevel1");
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void LockedLevelIgnoresTheClick()
    {
        Program.Boot();
        // Level 2 is locked on empty prefs, so the click leaves the scene and the loading panel as
        // they were.
        Type("click OnPlay", "click OnLevelSelect Level2", "wait 6");
        Assert.False(Shown(UI.loadingpanel));
        Assert.Equal("StartScene", Application.loadedLevelName);
    }

    [Fact]
    public void StarsNeedMoreThanEachThreshold()
    {
        Play(1);
        // Each threshold must be exceeded: exactly 1000, 1200 or 1600 earns one star fewer than
        // one point more.
        foreach ((int score, int stars) in new[] { (0, 0), (1000, 0), (1001, 1), (1200, 1), (1201, 2), (1600, 2), (1601, 3) })
        {
            Complete(score);
            Assert.Equal(stars, LitStars());
            // Replaying between rounds resets the stars before the next score.
            Type("click OnReplay", "wait 3");
        }
    }

    [Fact]
    public void ReplayOfAnEarlierLevelKeepsReachedLevelAndBestStars()
    {
        // Saved before Play so the boot reads them.
        PlayerPrefs.SetInt("LevelCompleted", 3);
        PlayerPrefs.SetInt("Level1", 3);
        Play(1);
        Complete(1001);
        // Level 1 is not the reached level 3, so LevelCompleted stays; the single star of 1001 is
        // below the stored best of 3, which stays too.
        Assert.Equal(3, PlayerPrefs.GetInt("LevelCompleted"));
        Assert.Equal(3, PlayerPrefs.GetInt("Level1"));
    }

    [Fact]
    public void ProgressOutlastsARestart()
    {
        Play(1);
        // Even a score of 0 completes level 1 and moves the reached level to 2.
        Complete(0);
        Program.Boot();
        // The second Boot rebuilds StartScene and unlocks from the stored LevelCompleted.
        Assert.False(Locked(2));
        Assert.True(Locked(3));
    }

    [Fact]
    public void InstructionsShowOnlyOnTheFirstLevelLoadEver()
    {
        Play(1);
        Type("click OnMenu");
        Pick(1);
        // The first Play has already shown the instructions, so the second pick of level 1 does
        // not.
        Assert.False(Shown(UI.instructionPanel));
    }

    [Fact]
    public void NextButtonHidesAtTheLastLevel()
    {
        // Without this, level 30 would be locked and could not be picked.
        PlayerPrefs.SetInt("LevelCompleted", 30);
        Play(30);
        Complete(0);
        Assert.False(UI.NextlevelButton.activeSelf);
    }

    [Fact]
    public void NoStartUpAdsWithoutANetwork()
    {
        // Set before Boot so the start-up ad checks see no network.
        Application.internetReachability = NetworkReachability.NotReachable;
        Program.Boot();
        Assert.DoesNotContain("splash", output.ToString());
        Assert.DoesNotContain("banner", output.ToString());
        Assert.DoesNotContain("Unity ad", output.ToString());
    }

    [Fact]
    public void SoundOffKeepsEngineAndStarsSilent()
    {
        Program.Boot();
        Type("click OnSoundOnOff OFF");
        Pick(1);
        Complete(1700);
        // No "sound:" line is printed at all, neither the engine on load nor the stars on
        // completion.
        Assert.DoesNotContain("sound:", output.ToString());
    }

    [Fact]
    public void BackKeyQuitsWhenStartAppHasNoAd()
    {
        // Without a network the stub's StartApp ad never loads, so onBackPressed returns false.
        Application.internetReachability = NetworkReachability.NotReachable;
        Play(1);
        Type("key Escape");
        Assert.True(Engine.quit);
    }
}
