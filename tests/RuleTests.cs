/*
 * Xunit facts that check the game's rules through their visible effects: pooling, score capping,
 * bonus timing, daily video coins, text lookup, speed ramps, obstacle choice, countdown text and
 * continuing a run. Most facts call Game.NewProfile, may seed PlayerPrefs keys, then call
 * Game.Launch, so the seeded values are in place before launch. PlayerPrefs and GameData.Instance
 * carry state across facts, which is why those facts begin with NewProfile. Timed facts advance
 * the game with Host.Run and then read the results.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void PoolHandsBackDespawnedObjectsTakesEachOnceAndGrows()
    {
        int created = 0;
        GameObject prefab = new GameObject("Thing");
        // The pool builds one object up front and reports each creation through the callback, so
        // created counts every instantiation.
        ObjectPool pool = new ObjectPool(prefab, 1, go => created++);
        Assert.Equal(1, created);
        GameObject first = pool.Spawn(new Vector3(1, 2, 3));
        Assert.True(first.activeSelf);
        Assert.Equal(3f, first.transform.position.z);
        pool.Despawn(first);
        // Despawning the same object twice is tolerated; the next two spawns show it was queued
        // only once, because the second spawn must create a new object.
        pool.Despawn(first);
        Assert.False(first.activeSelf);
        Assert.Same(first, pool.Spawn(Vector3.zero));
        GameObject second = pool.Spawn(Vector3.zero);
        Assert.NotSame(first, second);
        // Two creations in total: one at construction and one when the pool grew for the second
        // live Spawn.
        Assert.Equal(2, created);
    }

    [Fact]
    public void BestScoreIsKeptOnlyWhenBeatenAndCapped()
    {
        Game.NewProfile();
        Game.Launch();
        GameController.BestScore(50);
        // A lower score leaves the best at 50 but still becomes the current score.
        GameController.BestScore(40);
        Assert.Equal(50, GameData.Instance.GetBestScore());
        Assert.Equal(40, GameData.Instance.GetCurScore());
        GameController.BestScore(1000000);
        // A score above the cap is stored as 999999 under best_score.
        Assert.Equal(999999, PlayerPrefs.GetInt("best_score"));
    }

    [Fact]
    public void BonusesComeInTheirKindsAndWaitsOneAfterAnother()
    {
        Game.NewProfile();
        Game.Launch();
        GameData data = GameData.Instance;
        Assert.False(data.CheckNewBonus());
        Assert.True(data.isBonusClaimed());
        int[] kinds = new int[6];
        double[] waits = new double[6];
        for (int i = 0; i < 6; i++)
        {
            // An end time one second in the past makes the next bonus due at once.
            PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddSeconds(-1).ToString());
            Assert.True(data.CheckNewBonus());
            Assert.False(data.isBonusClaimed());
            kinds[i] = data.GetBonusData().type;
            // Rounding to whole minutes absorbs the small delay between the claim and this
            // measurement.
            waits[i] = Math.Round((DateTime.Parse(data.GetBonusData().endTime) - DateTime.Now).TotalMinutes);
            data.ClaimBonus();
        }
        // Only the first three kinds are checked: free, score, free.
        Assert.Equal(new[] { GameData.BONUS_FREE, GameData.BONUS_SCORE, GameData.BONUS_FREE }, kinds.Take(3));
        Assert.Equal(new double[] { 5, 20, 60, 120, 240, 480 }, waits);
        Assert.Equal(50, PlayerPrefs.GetInt("bonus_required_score"));
    }

    [Fact]
    public void FreeVideoCoinsWaitADay()
    {
        Game.NewProfile();
        Game.Launch();
        Assert.True(GameData.Instance.CheckFreeVideoCoin());
        GameData.Instance.ClaimFreeVideoCoin();
        Assert.False(GameData.Instance.CheckFreeVideoCoin());
        // The 23.9 to 24 hour window allows for time passing between the claim and the check.
        Assert.InRange((GameData.Instance.GetFreeVideoCoinTime() - DateTime.Now).TotalHours, 23.9, 24);
    }

    [Fact]
    public void TextsComeFromTheLanguageFileAndMissingKeysShowAsKeys()
    {
        Assert.Equal("Quit the game?", Localization.Instance.GetText("quit"));
        // A missing key comes back wrapped in square brackets.
        Assert.Equal("[no_such_key]", Localization.Instance.GetText("no_such_key"));
    }

    [Fact]
    public void SpeedRampsWithRunTimeAndStopsAtItsCaps()
    {
        Game.NewProfile();
        PlayerPrefs.SetInt("show_help", 1);
        Game.Launch();
        Game.StartRun();
        // With the ball's collider off, obstacles cannot end the run, so the ramp can be measured.
        Game.Ball.GetComponent<SphereCollider>().enabled = false;
        GameManager manager = Game.Find<GameManager>();
        // At 99 seconds the values are mid-ramp, compared only to the given decimal places: 2.8,
        // 42 and 1.43.
        Host.Run(99f);
        Assert.Equal(2.8f, manager.scrollSpeed, 1);
        Assert.Equal(42f, manager.obstacleSpeed, 0);
        Assert.Equal(1.43f, manager.maxWaitBetweenObstacles, 2);
        // A further 160 seconds reaches every cap, so exact equality holds: 4, 60 and 1.
        Host.Run(160f);
        Assert.Equal(4f, manager.scrollSpeed);
        Assert.Equal(60f, manager.obstacleSpeed);
        Assert.Equal(1f, manager.maxWaitBetweenObstacles);
    }

    [Fact]
    public void ObstacleLayoutsMoveToHarderOnesWithRunTime()
    {
        Game.NewProfile();
        Game.Launch();
        // Each tuple pairs a run time with the lowest and highest layout index allowed then; at 60
        // seconds that is 4 to 11.
        foreach ((float time, int low, int high) in new[] { (0f, 0, 7), (30f, 0, 11), (60f, 4, 11), (90f, 4, 15), (110f, 8, 15), (140f, 8, 20), (200f, 12, 20) })
        {
            int[] picked = Enumerable.Range(0, 300).Select(i =>
            {
                GameObject obstacle = ObjectPoolManager.Instance.Spawn(LevelObstacle.Type, Vector3.zero);
                obstacle.SendMessage("Init", time);
                ObjectPoolManager.Instance.Despawn(LevelObstacle.Type, obstacle);
                // Single asserts that exactly one of the 21 children is active after Init.
                return Enumerable.Range(0, 21).Single(c => obstacle.transform.GetChild(c).gameObject.activeSelf);
            }).ToArray();
            // 300 draws make it likely that both ends of the range appear.
            Assert.Equal((low, high), (picked.Min(), picked.Max()));
        }
    }

    [Fact]
    public void BonusCountdownFoldsDaysIntoHours()
    {
        Game.NewProfile();
        // 26 hours must show as 26 rather than as a day plus 2 hours; the seconds go unchecked
        // because time passes.
        PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddHours(26).AddMinutes(5).AddSeconds(30).ToString());
        PlayerPrefs.SetInt("bonus_claimed", 1);
        PlayerPrefs.SetInt("bonus_type", GameData.BONUS_NONE);
        Game.Launch();
        Game.Click("Bonus");
        Assert.StartsWith("26:05:", Game.Text("NextBonusCountdown"));
        Assert.Equal(" ???", Game.Text("BonusCoins"));
    }

    [Fact]
    public void ContinueRightAfterALossKeepsASingleSpawnLoop()
    {
        Game.NewProfile();
        PlayerPrefs.SetInt("show_help", 1);
        PlayerPrefs.SetInt("coin", 100);
        Game.Launch();
        Game.StartRun();
        Game.Ball.GetComponent<SphereCollider>().enabled = false;
        // 8.5 seconds lets obstacles build up before the collider is restored and a crash is
        // forced.
        Host.Run(8.5f);
        Game.Ball.GetComponent<SphereCollider>().enabled = true;
        Assert.True(Game.Crash());
        Host.Run(0.95f);
        Game.Click("UseCoins");
        Game.Ball.GetComponent<SphereCollider>().enabled = false;
        Host.Run(5f);
        // After continuing right after the loss, no more than three obstacles may exist, which is
        // how a single spawn loop is checked.
        Assert.True(UnityEngine.Object.FindObjectsOfType<LevelObstacle>().Length <= 3);
    }
}
