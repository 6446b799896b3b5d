/*
 * Checks the game's features end to end by driving its scene through the Game helper and the host.
 * The tests share static engine state and run one at a time, so each test first calls Prepare or
 * Game.NewProfile to start on an empty saved-data file, then Game.Launch to rebuild the scene from
 * that data. Checks read either on-screen text and objects, the console log of sounds, links, ads
 * and notifications, or saved values and GameData. Time passes only through Host.Run, Host.Step or
 * Game's steering loops, so waits between clicks are part of each scenario.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the game, played through the example's scene.</summary>
public class JobTests
{
    /// <summary>
    /// Everything written to the console since the last Game.Launch, which swaps in a new writer.
    /// </summary>
    private static string Log { get { return Game.Output.ToString(); } }

    /// <summary>A player who has seen the help, with these saved values.</summary>
    private static void Prepare(params (string key, int value)[] values)
    {
        Game.NewProfile();
        PlayerPrefs.SetInt("show_help", 1);
        foreach ((string key, int value) in values)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }

    /// <summary>Plays a run past the continue offer's score with the ball out of harm's way, then loses.</summary>
    private static void LoseWithScoreOver30()
    {
        Game.StartRun();
        // With its collider off, the ball passes through obstacles while the score keeps rising.
        Game.Ball.GetComponent<SphereCollider>().enabled = false;
        Host.Run(8.5f);
        // Turned back on before Crash so that the next obstacle can end the run.
        Game.Ball.GetComponent<SphereCollider>().enabled = true;
        Assert.True(Game.Crash());
        // Waits for the continue offer to appear after the loss.
        Host.Run(1.2f);
    }

    private static void LoseAndShowResults()
    {
        Game.StartRun();
        Assert.True(Game.Crash());
        // Two seconds let the results screen appear and finish, so tests can press its buttons
        // next.
        Host.Run(2f);
    }

    [Fact]
    public void StartShowsStoredValuesAndSchedulesANotification()
    {
        // Sound saved as 0 and music as 1 must come out as the two toggles' states.
        Prepare(("best_score", 120), ("coin", 45), ("sound_on", 0), ("music_on", 1));
        Game.Launch();
        Assert.Equal("Best: 120", Game.Text("BestScore"));
        Assert.Equal(" x 45", Game.Text("Coins"));
        Assert.False(Game.Get<Toggle>("Sound").isOn);
        Assert.True(Game.Get<Toggle>("MusicToggle").isOn);
        // 259200 s is 3 × 86400, three days after the start.
        Assert.Contains("[notification] in 259200 s: Daily bonus: ???", Log);
    }

    [Fact]
    public void HelpShowsOnFirstStartAndItsButtonsPlayOrGoHome()
    {
        Game.NewProfile();
        Game.Launch();
        Game.Click("Start");
        Host.Run(1f);
        Assert.Equal("Touch the right or left half of the screen to turn the tunnel.", Game.Text("Help1"));
        Game.Click("HelpPlay");
        Host.Run(1f);
        // One second of play yields a score of 4, the same gain the continue test relies on.
        Assert.Equal("4", Game.Text("Score"));

        Game.NewProfile();
        Game.Launch();
        Game.Click("Start");
        Host.Run(1f);
        // Closing the help returns home; the next Start must skip the help, since it has been
        // seen.
        Game.Click("HelpClose");
        Host.Run(1f);
        Assert.False(Game.Shown("Help1"));
        Game.Click("Start");
        Host.Run(1f);
        Assert.False(Game.Shown("Help1"));
        Assert.Equal("4", Game.Text("Score"));
    }

    [Fact]
    public void RunCountsScoreSpawnsFromPoolsScrollsAndCyclesWallColour()
    {
        Prepare();
        Game.Launch();
        GameManager manager = Game.Find<GameManager>();
        Color start = manager.wallMaterial.GetColor("_Color");
        Game.StartRun();
        Game.Survive(11f);
        Assert.True(Game.Ball.activeSelf);
        // About 11 s of play gives roughly 46 to 50; the range leaves room for frame timing.
        Assert.InRange(int.Parse(Game.Text("Score")), 46, 50);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<LevelObstacle>(), o => o.name == "Obstacle(Clone)");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<LevelGem>(), g => g.name == "Gem(Clone)");
        // The wall texture scrolls toward negative y as the run advances.
        Assert.True(manager.wallMaterial.GetTextureOffset("_MainTex").y < -20);
        Assert.NotEqual(start.ToString(), manager.wallMaterial.GetColor("_Color").ToString());
    }

    [Fact]
    public void HoldingRightAndLeftTurnsTheTunnelAndReleaseStops()
    {
        Prepare();
        Game.Launch();
        Game.StartRun();
        Transform tunnel = Game.Find<GameManager>().wallParent;
        Commands.Run("hold right 0.2");
        // Turning the right axis about the view axis, y is the sine of the angle, so below -0.5
        // means more than 30 degrees one way.
        float right = (tunnel.rotation * Vector3.right).y;
        Assert.True(right < -0.5f);
        Host.Run(0.3f);
        // Exact equality: with the touch released, the rotation must not move at all.
        Assert.Equal(right, (tunnel.rotation * Vector3.right).y);
        Commands.Run("hold left 0.4");
        // From past -30 degrees to past +30 degrees is over 60 degrees, so the left hold takes
        // twice the right one's time.
        Assert.True((tunnel.rotation * Vector3.right).y > 0.5f);
    }

    [Fact]
    public void GemAddsARunCoinPlaysItsEffectAndSound()
    {
        Prepare();
        Game.Launch();
        Game.StartRun();
        // Up to 100 tries of 0.1 s, steering onto gems, until the coin sound shows a gem was
        // taken.
        for (int i = 0; i < 100 && !Log.Contains("[sound] coin"); i++)
        {
            Game.Survive(0.1f, true);
        }
        Assert.Contains("[sound] coin", Log);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GemEffect>());
        // The gem effect has to be gone by 0.6 s later.
        Host.Run(0.6f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<GemEffect>());
        Assert.True(Game.Crash());
        Host.Run(2f);
        // The single gem taken shows as one run coin on the results.
        Assert.Equal(" + 1", Game.Text("ResultCoins"));
    }

    [Fact]
    public void ObstacleHitEndsTheRunWithExplosionSoundShakeAndSavedBest()
    {
        // A saved best of 3 sits just below one second's score, so the crash run should beat it.
        Prepare(("best_score", 3));
        Game.Launch();
        Game.StartRun();
        Assert.True(Game.Crash());
        // One frame for the explosion and camera shake to start.
        Host.Step();
        Assert.Contains("[sound] lost", Log);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerExplosion>());
        Assert.NotEqual(0f, Game.Find<MainCamera>().transform.rotation.x);
        Host.Run(1f);
        // After a second, the shake has settled to within three decimals of zero.
        Assert.Equal(0f, Game.Find<MainCamera>().transform.rotation.x, 3);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PlayerExplosion>());
        Assert.True(PlayerPrefs.GetInt("best_score") > 3);
        // The new best saved is this run's score.
        Assert.Equal(GameData.Instance.GetCurScore(), PlayerPrefs.GetInt("best_score"));
    }

    [Fact]
    public void ContinueWithCoinsPaysAndKeepsTheScore()
    {
        Prepare(("coin", 100));
        Game.Launch();
        LoseWithScoreOver30();
        int score = int.Parse(Game.Text("Score"));
        // The continue costs 30 of the 100 saved coins.
        Game.Click("UseCoins");
        Assert.Equal(70, GameData.Instance.GetTotalCoin());
        Assert.True(Game.Ball.activeSelf);
        Host.Run(1f);
        // Score + 4 after one second proves the run resumed from the kept score instead of zero.
        Assert.Equal(score + 4, int.Parse(Game.Text("Score")));
        Assert.True(Game.Crash());
        Host.Run(2f);
        // The second loss of the same run offers no continue and goes to results.
        Assert.False(Game.Shown("UseCoins"));
        Assert.Equal("Score: " + GameData.Instance.GetCurScore(), Game.Text("ResultScore"));
    }

    [Fact]
    public void ContinueWithVideoOnlyWhenTheAdIsFinished()
    {
        Prepare();
        Game.Launch();
        LoseWithScoreOver30();
        // The newline ends the list, so no UseCoins button appears with zero coins.
        Assert.Contains("Buttons: Video, ContinueClose" + Environment.NewLine, Commands.Display());
        Assert.False(Commands.Click("UseCoins"));
        Game.Click("Video");
        Assert.True(Game.Ball.activeSelf);

        // Launch without Prepare keeps this profile but restarts the scene.
        Game.Launch();
        LoseWithScoreOver30();
        // A skipped ad must not continue the run; results follow instead.
        Advertisement.Result = ShowResult.Skipped;
        Game.Click("Video");
        Host.Run(2f);
        Assert.False(Game.Ball.activeSelf);
        Assert.True(Game.Shown("ResultScore"));

        Game.Launch();
        // Set after Launch, since Launch makes ads ready again.
        Advertisement.Ready = false;
        LoseWithScoreOver30();
        Assert.False(Game.Shown("Video"));
        Host.Run(1f);
        Assert.True(Game.Shown("ResultScore"));
    }

    [Fact]
    public void ResultsCountUpAddRunCoinsAndGoHome()
    {
        Prepare(("coin", 10), ("best_score", 500));
        Game.Launch();
        Game.StartRun();
        // Up to ten seconds looking for a gem, so that the run earns a coin.
        for (int i = 0; i < 10 && !Log.Contains("[sound] coin"); i++)
        {
            Game.Survive(1f, true);
        }
        Assert.True(Game.Crash());
        Host.Run(0.75f);
        // Partway through the count-up, the results buttons are still disabled.
        Assert.False(Game.Get<Button>("Twitter").enabled);
        Host.Run(1.5f);
        Assert.Equal("Score: " + GameData.Instance.GetCurScore(), Game.Text("ResultScore"));
        Assert.Equal("Best: 500", Game.Text("ResultBest"));
        Assert.Equal(" + 1", Game.Text("ResultCoins"));
        // 10 saved coins plus the 1 coin from the run.
        Assert.Equal(11, GameData.Instance.GetTotalCoin());
        Game.Click("Retry");
        Host.Run(1f);
        Assert.True(Game.Shown("Start"));
        Assert.False(Game.Shown("ResultScore"));

        // A second run from home on the same launch, ended through ResultClose this time.
        LoseAndShowResults();
        Game.Click("ResultClose");
        Host.Run(1f);
        Assert.True(Game.Shown("Start"));
    }

    [Fact]
    public void ResultLinksShareAndOpenAddresses()
    {
        Prepare();
        Game.Launch();
        LoseAndShowResults();
        // Each button writes one line to the log, checked below.
        foreach (string button in new[] { "Share", "Facebook", "Twitter", "More" })
        {
            Game.Click(button);
        }
        Assert.Contains("[share] Share: Can you beat my score? Play it here: https://play.google.com/store/apps/details?id=com.example.game.cube", Log);
        Assert.Contains("[open] https://www.facebook.com/000000000000000", Log);
        Assert.Contains("[open] https://twitter.com/example_studio", Log);
        Assert.Contains("[open] https://play.google.com/store/apps/dev?id=0000000000000000000", Log);
    }

    [Fact]
    public void DailyBonusPaysFreeCoinsAndScoreBonusOnlyWhenReached()
    {
        Prepare(("coin", 5));
        // An end time a second in the past makes the bonus due at this launch.
        PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddSeconds(-1).ToString());
        Game.Launch();
        int free = PlayerPrefs.GetInt("bonus_coin");
        Assert.Equal(GameData.BONUS_FREE, PlayerPrefs.GetInt("bonus_type"));
        Assert.Equal("+ " + free, Game.Text("BonusCoinText"));
        // The free bonus is credited at launch, before any click.
        Assert.Equal(5 + free, GameData.Instance.GetTotalCoin());
        // While the bonus panel is open, Start stays disabled.
        Assert.False(Game.Get<Button>("Start").enabled);
        Game.Click("BonusClose");
        Assert.False(Game.Shown("BonusTitle"));
        Assert.True(Game.Get<Button>("Start").enabled);
        Game.Click("Bonus");
        Assert.Equal("Daily bonus", Game.Text("BonusTitle"));
        Game.Click("BonusClose");

        // A score bonus worth 70 coins, unclaimed, which needs a score of 20 in one run.
        PlayerPrefs.SetInt("bonus_type", GameData.BONUS_SCORE);
        PlayerPrefs.SetInt("bonus_claimed", 0);
        PlayerPrefs.SetInt("bonus_coin", 70);
        PlayerPrefs.SetInt("bonus_required_score", 20);
        Game.Launch();
        int coins = GameData.Instance.GetTotalCoin();
        LoseAndShowResults();
        // A quick crash stays under 20, so no coins are paid.
        Assert.True(GameData.Instance.GetCurScore() < 20);
        Assert.Equal(coins, GameData.Instance.GetTotalCoin());
        Game.Click("ResultClose");
        Host.Run(1f);
        Game.StartRun();
        // Four seconds of play before the crash bring the score past the 20 needed.
        Game.Survive(4f);
        Assert.True(Game.Crash());
        Host.Run(2f);
        Assert.Equal("+ 70", Game.Text("BonusCoinText"));
        Assert.Equal(coins + 70, GameData.Instance.GetTotalCoin());
    }

    [Fact]
    public void RatePromptFromTheThirdLaunchYesTwiceOpensTheStoreNoHidesForGood()
    {
        // With play_time saved as 1, the next launch shows no prompt and the one after does.
        Prepare(("play_time", 1));
        Game.Launch();
        Game.Click("Bonus");
        Assert.False(Game.Shown("RateText"));
        Game.Launch();
        Game.Click("Bonus");
        Assert.Equal("Do you like the game?", Game.Text("RateText"));
        // The first Yes only asks for a rating; the second opens the store page.
        Game.Click("RateYes");
        Assert.Equal("Would you rate it in the store?", Game.Text("RateText"));
        Game.Click("RateYes");
        Assert.Contains("[open] https://play.google.com/store/apps/details?id=com.example.game.cube", Log);
        Assert.False(Game.Shown("RateText"));

        Prepare(("play_time", 5));
        Game.Launch();
        Game.Click("Bonus");
        // No hides the prompt, and the launch below must not bring it back.
        Game.Click("RateNo");
        Assert.False(Game.Shown("RateText"));
        Game.Launch();
        Game.Click("Bonus");
        Assert.False(Game.Shown("RateText"));
    }

    [Fact]
    public void SoundToggleSilencesTheGameAndIsKept()
    {
        Prepare();
        Game.Launch();
        // The click turns sound off, so the loss below plays no sound.
        Game.Click("Sound");
        LoseAndShowResults();
        Assert.DoesNotContain("[sound] lost", Log);
        // The relaunch reads the saved setting back.
        Game.Launch();
        Assert.False(Game.Get<Toggle>("Sound").isOn);
    }

    [Fact]
    public void MusicPlaysWhenOnAndTheToggleStopsItForTheNextStartToo()
    {
        Prepare();
        Game.Launch();
        Assert.True(Game.Find<MusicPlayer>().GetComponent<AudioSource>().isPlaying);
        Game.Click("MusicToggle");
        Assert.False(Game.Find<MusicPlayer>().GetComponent<AudioSource>().isPlaying);
        Game.Launch();
        Assert.False(Game.Find<MusicPlayer>().GetComponent<AudioSource>().isPlaying);
        // The log holds only output from the last launch, where the music never started.
        Assert.DoesNotContain("[sound] music", Log);
    }

    [Fact]
    public void BackKeyOnHomeAsksToQuit()
    {
        Prepare();
        Game.Launch();
        Commands.Run("back");
        Assert.Equal("Quit the game?", Game.Text("ExitText"));
        // The quit dialog disables Start until it is answered.
        Assert.False(Game.Get<Button>("Start").enabled);
        Game.Click("ExitNo");
        Assert.False(Game.Shown("ExitText"));
        Assert.True(Game.Get<Button>("Start").enabled);
        Commands.Run("back");
        Game.Click("ExitYes");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void LeaderboardSignsInSubmitsBestAndShowsTheBoard()
    {
        Prepare(("best_score", 77));
        Game.Launch();
        Game.Click("Leaderboard");
        Assert.Contains("[leaderboard] signed in", Log);
        Assert.Contains("[leaderboard] lb_cube submitted 77", Log);
        Assert.Contains("[leaderboard] lb_cube best 77", Log);
    }

    [Fact]
    public void BannerOnContinueAndResultsHiddenOnHomeInterstitialEveryThirdResult()
    {
        Prepare(("coin", 100));
        Game.Launch();
        LoseWithScoreOver30();
        // Trim drops the final newline, so EndsWith checks the last logged line.
        Assert.EndsWith("[ad] banner shown", Log.Trim());
        Game.Click("ContinueClose");
        Host.Run(2f);
        Assert.EndsWith("[ad] banner shown", Log.Trim());
        // The results after ContinueClose count as the first; each pass closes them, checks home,
        // and loses again, so the interstitial comes with the third results.
        for (int i = 0; i < 2; i++)
        {
            Game.Click("ResultClose");
            Host.Run(1f);
            Assert.EndsWith("[ad] banner hidden", Log.Trim());
            Assert.DoesNotContain("[ad] interstitial", Log);
            LoseAndShowResults();
        }
        Assert.Contains("[ad] interstitial", Log);
    }

    [Fact]
    public void ColourShopBuysWithEnoughCoinsAndTheNextRunUsesIt()
    {
        Prepare(("coin", 600));
        Game.Launch();
        Game.Click("Shop");
        Host.Run(1f);
        // Color2 costs 1000, more than the 600 held, so clicking it leaves the coins as they are.
        Assert.Equal("x 1000", Game.Text("Color2Price"));
        Game.Click("Color2");
        Assert.Equal(600, GameData.Instance.GetTotalCoin());
        Game.Click("Color1");
        // Color1 costs 500: 600 − 500 = 100, and it becomes the selected colour.
        Assert.Equal(100, GameData.Instance.GetTotalCoin());
        Assert.Equal("Selected", Game.Text("Color1Price"));
        Assert.Equal("Select", Game.Text("Color0Price"));
        Game.Click("ShopClose");
        Host.Run(1f);
        // Colours are compared by their printed form.
        string chosen = ((Color)new Color32(0, 120, 0, 255)).ToString();
        Game.StartRun();
        Assert.Equal(chosen, Game.Ball.GetComponent<Renderer>().material.GetColor("_Color").ToString());
        // After a relaunch, the saved choice still colours the ball.
        Game.Launch();
        Game.StartRun();
        Assert.Equal(chosen, Game.Ball.GetComponent<Renderer>().material.GetColor("_Color").ToString());
    }

    [Fact]
    public void CoinShopPaysVideoOnceAndStorePurchasesOnlyWhenPaid()
    {
        Prepare(("coin", 1));
        Game.Launch();
        Game.Click("Shop2");
        Host.Run(1f);
        Game.Click("FreeVideo");
        // The free video adds 49 to the single saved coin, making 50.
        Assert.Equal(50, GameData.Instance.GetTotalCoin());
        Game.Click("FreeVideo");
        Assert.Equal(50, GameData.Instance.GetTotalCoin());
        // A second view pays nothing, and the timer shows nearly 24 hours left.
        Assert.StartsWith("23:59:5", Game.Text("FreeVideoText"));

        Game.Click("Coins999");
        Assert.Equal(50, GameData.Instance.GetTotalCoin());
        Billing.PayForTest(true);
        Game.Click("Coins999");
        // Once paid, the purchase adds 999: 50 + 999 = 1049.
        Assert.Equal(1049, GameData.Instance.GetTotalCoin());
        Game.Click("RemoveAds");
        Game.Click("Shop2Close");
        Host.Run(1f);
        // Clears the log so that only the lines from the runs below are checked.
        Game.Output.GetStringBuilder().Clear();
        LoseAndShowResults();
        Assert.DoesNotContain("[ad] banner shown", Log);
        // Reloading the scene without Launch shows that the home screen no longer hides a banner
        // either, once ads are removed.
        Host.Load(GameScene.Build);
        Host.Run(1f);
        Assert.DoesNotContain("[ad] banner hidden", Log);
    }
}
