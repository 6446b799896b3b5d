using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene as a phone would start the game, and plays it as a person would.
/// </summary>
public static class Game
{
    public static StringWriter Output;

    /// <summary>A new player: empty saved data. Set values to prepare it before Launch.</summary>
    public static void NewProfile()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "tunnel-test-" + Guid.NewGuid() + ".txt");
    }

    /// <summary>Starts the game anew on the current profile, as a new process would.</summary>
    public static void Launch(int seed = 1)
    {
        Host.Unload();
        foreach (Type type in typeof(GameData).Assembly.GetTypes().Concat(typeof(Host).Assembly.GetTypes())
            .Concat(new[] { typeof(SA_Singleton<UM_GameServiceManager>), typeof(SA_Singleton<UM_NotificationController>) }))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!type.ContainsGenericParameters && !field.IsLiteral && !field.IsInitOnly
                    && (typeof(Delegate).IsAssignableFrom(field.FieldType) || field.Name.ToLower().Contains("instance")))
                {
                    field.SetValue(null, null);
                }
            }
        }
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Advertisement.Ready = true;
        Advertisement.Result = ShowResult.Finished;
        Billing.PayForTest(false);
        UnityEngine.Random.InitState(seed);
        Output = new StringWriter();
        Console.SetOut(Output);
        Host.Load(GameScene.Build);
        Host.Run(1.2f);
    }

    public static void Click(string name)
    {
        if (!Commands.Click(name))
        {
            throw new InvalidOperationException("no shown button " + name);
        }
    }

    public static T Get<T>(string name)
    {
        GameObject go = GameObject.Find(name);
        return go == null ? default(T) : go.GetComponent<T>();
    }

    public static string Text(string name)
    {
        Text text = Get<Text>(name);
        return text == null ? null : text.text;
    }

    public static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    public static T Find<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>First start of a new player: past the help screen into a run.</summary>
    public static void StartRun()
    {
        Click("Start");
        Host.Run(1f);
        if (Shown("HelpPlay"))
        {
            Click("HelpPlay");
        }
    }

    public static GameObject Ball { get { return Find<GameManager>().player.gameObject; } }

    /// <summary>Plays on: dodges each obstacle, steering onto gems when asked to.</summary>
    public static void Survive(float seconds, bool takeGems = false)
    {
        Steer(seconds, true, takeGems);
    }

    /// <summary>Steers into the next obstacle; true when the run ended within the time.</summary>
    public static bool Crash(float seconds = 10f)
    {
        return Steer(seconds, false, false);
    }

    private static bool Steer(float seconds, bool dodge, bool takeGems)
    {
        for (int frame = 0; frame < seconds * 60; frame++)
        {
            if (!Ball.activeSelf)
            {
                Host.TouchUp();
                return true;
            }
            bool gem = Commands.Ahead("LevelGem", true, out float gemDistance, out float gemTurn) && takeGems;
            bool block = Commands.Ahead("LevelObstacle", !dodge, out float blockDistance, out float blockTurn);
            float turn = gem && (!block || gemDistance < blockDistance) ? gemTurn : block ? blockTurn : 0;
            if (Math.Abs(turn) < 4)
            {
                Host.TouchUp();
            }
            else
            {
                Host.TouchDown(new Vector2(turn > 0 ? 100 : Screen.width - 100, 500));
            }
            Host.Step();
        }
        Host.TouchUp();
        return !Ball.activeSelf;
    }
}
