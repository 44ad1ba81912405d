using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: switches the scene on and runs it at about 30 frames a second until it quits, with
/// the player's actions read from standard input, one a line, each applied at the next frame.
/// </summary>
public static class Program
{
    const float FRAME = 1f / 30f;

    public static void Main()
    {
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        EngineHost.Load(GameScene.Build());
        Queue<Action> pointer = new Queue<Action>();
        Stopwatch clock = Stopwatch.StartNew();
        double holdUntil = 0, next = 0;
        bool settled = false;
        string command;
        while (!EngineHost.quitting)
        {
            EngineHost.Step(FRAME);
            if (pointer.Count > 0) pointer.Dequeue()();
            else if (settled && clock.Elapsed.TotalSeconds >= holdUntil && lines.TryTake(out command))
                holdUntil = clock.Elapsed.TotalSeconds + Apply(command.Trim().Split(' '), pointer);
            // The first action waits a frame past loading: the one in which the loaded stages spawn their germs.
            settled = GameScene.Loaded();
            next += FRAME;
            int sleep = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0) Thread.Sleep(sleep);
        }
    }

    /// <summary>Applies one action; returns how long the next line is held.</summary>
    static double Apply(string[] a, Queue<Action> pointer)
    {
        switch (a[0])
        {
            case "click":
                if (!GameScene.Click(a[1])) Console.WriteLine("(nothing to click: " + a[1] + ")");
                break;
            case "touch":
                Input.mousePosition = new Vector3(float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture), 0f);
                EngineHost.mouseUp = true;
                break;
            case "drag":
                float dy = float.Parse(a[1], CultureInfo.InvariantCulture);
                Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                EngineHost.mouseHeld = true;
                pointer.Enqueue(() => Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f + dy, 0f));
                pointer.Enqueue(() => { EngineHost.mouseHeld = false; EngineHost.mouseUp = true; });
                break;
            case "key":
                if (a[1] == "escape") EngineHost.keysDown.Add(KeyCode.Escape);
                break;
            case "pause":
                EngineHost.Pause(true);
                break;
            case "resume":
                EngineHost.Pause(false);
                break;
            case "screen":
                Console.Write(GameScene.Screen());
                Console.WriteLine();
                break;
            case "wait":
                return double.Parse(a[1], CultureInfo.InvariantCulture);
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("(unknown action: " + string.Join(" ", a) + ")");
                break;
        }
        return 0;
    }
}
