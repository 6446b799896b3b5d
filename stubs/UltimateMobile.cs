// Stand-in for the Ultimate Mobile phone services (SA_Singleton, immersive mode, local
// notifications, game services, sharing): no phone here, so each prints what it does.
using System;
using System.Collections.Generic;

/// <summary>
/// In this stub, every service keeps its state only in memory and succeeds at once, with no failure
/// path.
/// </summary>
public class SA_Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }

    public static T instance { get { return Instance; } }
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode>
{
    public void EnableImmersiveMode()
    {
        Console.WriteLine("[phone] immersive mode");
    }
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
    private readonly List<string> scheduled = new List<string>();

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
    }

    /// <summary>Returns the notification's id.</summary>
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        scheduled.Add(title + ": " + message);
        Console.WriteLine("[notification] in " + seconds + " s: " + message);
        // The id is the count of scheduled notifications, not an id from the platform. After
        // CancelAllLocalNotifications, ids start again at 1.
        return scheduled.Count;
    }
}

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED, DISCONNECTED }

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;

    private readonly Dictionary<string, long> best = new Dictionary<string, long>();

    public UM_ConnectionState ConnectionSate { get; private set; } = UM_ConnectionState.DISCONNECTED;

    /// <summary>
    /// Sign-in succeeds at once and raises OnPlayerConnected before Connect returns. A real sign-in
    /// waits on the platform and can fail.
    /// </summary>
    public void Connect()
    {
        ConnectionSate = UM_ConnectionState.CONNECTED;
        Console.WriteLine("[leaderboard] signed in");
        if (OnPlayerConnected != null)
        {
            OnPlayerConnected();
        }
    }

    /// <summary>Each board keeps its best score.</summary>
    public void SubmitScore(string leaderboardId, long score)
    {
        best.TryGetValue(leaderboardId, out long old);
        best[leaderboardId] = Math.Max(old, score);
        Console.WriteLine("[leaderboard] " + leaderboardId + " submitted " + score);
    }

    public void ShowLeaderBoardUI(string leaderboardId)
    {
        best.TryGetValue(leaderboardId, out long score);
        Console.WriteLine("[leaderboard] " + leaderboardId + " best " + score);
    }
}

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message)
    {
        Console.WriteLine("[share] " + caption + ": " + message);
    }
}
