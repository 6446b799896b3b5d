// The host's side of a phone: typed commands become clicks, touches, the back key and time
// passing; after each the screen is printed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>When set, frames are paced at 60 a second of real time.</summary>
    public static bool RealTime;

    /// <summary>Runs one command line; false when it is not understood.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "click")
        {
            Click(words[1]);
        }
        else if (words.Length == 3 && words[0] == "hold" && (words[1] == "left" || words[1] == "right") && float.TryParse(words[2], out float holdSeconds))
        {
            Host.TouchDown(new Vector2(Screen.width * (words[1] == "left" ? 0.25f : 0.75f), Screen.height / 2));
            Wait(holdSeconds);
            Host.TouchUp();
            Wait(Host.FrameTime);
        }
        else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
        {
            Wait(seconds);
        }
        else if (words.Length == 1 && words[0] == "back")
        {
            Host.PressKey(KeyCode.Escape);
            Wait(Host.FrameTime);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>Clicks the shown and enabled button or toggle of that name.</summary>
    public static bool Click(string name)
    {
        foreach (Selectable s in UnityEngine.Object.FindObjectsOfType<Selectable>())
        {
            if (s.name == name && s.enabled && InView(s))
            {
                if (s is Toggle toggle)
                {
                    toggle.isOn = !toggle.isOn;
                }
                else
                {
                    ((Button)s).onClick.Invoke();
                }
                Wait(Host.FrameTime);
                return true;
            }
        }
        Console.WriteLine("(no shown button " + name + ")");
        return false;
    }

    public static void Wait(float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        int frames = (int)Math.Round(seconds / Host.FrameTime);
        for (int i = 1; i <= frames && !Host.QuitRequested; i++)
        {
            Host.Step();
            int ahead = (int)(i * Host.FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (RealTime && ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
    }

    /// <summary>Each shown text, the shown buttons and toggles, the tunnel and the colours.</summary>
    public static string Display()
    {
        List<string> lines = new List<string>();
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (text.text != "" && InView(text))
            {
                lines.Add(text.name + ": " + text.text);
            }
        }
        List<string> buttons = new List<string>();
        foreach (Selectable s in UnityEngine.Object.FindObjectsOfType<Selectable>().Where(InView))
        {
            buttons.Add(s.name + (s is Toggle toggle ? (toggle.isOn ? "[on]" : "[off]") : "") + (s.enabled ? "" : "(disabled)"));
        }
        lines.Add("Buttons: " + string.Join(", ", buttons));
        GameManager manager = UnityEngine.Object.FindObjectOfType<GameManager>();
        Vector3 right = manager.wallParent.rotation * Vector3.right;
        Renderer ball = manager.player.GetComponent<Renderer>();
        lines.Add("Tunnel: " + Math.Round(Angle(right)) + " deg, wall " + manager.wallMaterial.GetColor("_Color") + ", ball " + ball.sharedMaterial.GetColor("_Color"));
        List<string> ahead = new List<string>();
        if (Ahead("LevelObstacle", false, out float distance, out float turn))
        {
            ahead.Add("obstacle " + Math.Round(distance) + ", gap at turn " + turn.ToString("+0;-0;0") + " deg");
        }
        if (Ahead("LevelGem", true, out distance, out turn))
        {
            ahead.Add("gem " + Math.Round(distance) + ", at turn " + turn.ToString("+0;-0;0") + " deg");
        }
        if (ahead.Count > 0)
        {
            lines.Add("Ahead (hold left turns +): " + string.Join("; ", ahead));
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// The nearest parts with that tag flying at the ball: how far ahead, and the smallest turn of
    /// the tunnel in degrees (holding left turns it up) that puts the ball clear of them, or onto
    /// one of them.
    /// </summary>
    public static bool Ahead(string tag, bool onto, out float distance, out float turn)
    {
        SphereCollider[] parts = UnityEngine.Object.FindObjectsOfType<SphereCollider>().Where(c => c.tag == tag && c.transform.position.z > -0.5f).ToArray();
        float nearest = distance = parts.Length == 0 ? 0 : parts.Min(c => c.transform.position.z);
        float[] angles = parts.Where(c => c.transform.position.z < nearest + 1).Select(c => Angle(c.transform.position)).ToArray();
        float ball = Angle(UnityEngine.Object.FindObjectOfType<GameManager>().player.position);
        turn = Enumerable.Range(-36, 73).Select(i => i * 5f).OrderBy(Math.Abs)
            .FirstOrDefault(d => onto ? angles.Any(a => Apart(a + d, ball) < 10) : angles.All(a => Apart(a + d, ball) > 35));
        return parts.Length > 0;
    }

    /// <summary>False when the game has moved it, or a panel it lies on, off the screen.</summary>
    private static bool InView(Component c)
    {
        Vector2 at = new Vector2(0, 0);
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            at += t is RectTransform rect ? rect.anchoredPosition : new Vector2(0, 0);
        }
        return Math.Abs(at.x) < Screen.width / 2 && Math.Abs(at.y) < Screen.height / 2;
    }

    private static float Angle(Vector3 v)
    {
        return (float)(Math.Atan2(v.y, v.x) * 180 / Math.PI);
    }

    private static float Apart(float a, float b)
    {
        float d = ((a - b) % 360 + 360) % 360;
        return Math.Min(d, 360 - d);
    }
}
