using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on a database in a folder of its own, and steps frames
/// without waiting in real time.
/// </summary>
public class Play
{
    public const float FRAME = 0.1f;
    public readonly string dir;

    public Play(string dir = null)
    {
        this.dir = dir ?? Path.Combine(Path.GetTempPath(), "germs-" + Guid.NewGuid().ToString("N"));
        EngineHost.Reset();
        Application.dataPath = this.dir;
        EngineHost.Load(GameScene.Build());
        Until(GameScene.Loaded, 5f);
        Step(FRAME);
    }

    public void Step(float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f; t += FRAME) EngineHost.Step(FRAME);
    }

    public void Until(Func<bool> done, float maxSeconds)
    {
        for (float t = 0f; !done(); t += FRAME)
        {
            Assert.True(t < maxSeconds, "not reached within " + maxSeconds + " s of play");
            EngineHost.Step(FRAME);
        }
    }

    public static float Score { get { return ScoreManager.instance.getScore(); } }

    public void Escape()
    {
        EngineHost.keysDown.Add(KeyCode.Escape);
        EngineHost.Step(FRAME);
    }

    public void Click(string button) { Assert.True(GameScene.Click(button), "could not click " + button); }

    public bool Shows(string name) { return GameScene.Screen().Contains(name); }

    /// <summary>A vertical drag of dy pixels, as the host makes it.</summary>
    public void Drag(float dy)
    {
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        EngineHost.mouseHeld = true;
        EngineHost.Step(FRAME);
        Input.mousePosition.y += dy;
        EngineHost.Step(FRAME);
        EngineHost.mouseHeld = false;
        EngineHost.Step(FRAME);
    }

    /// <summary>Brings stage id into view, one screen height (one stage) a drag.</summary>
    public void View(int id)
    {
        float y = (id - 1) * GameScene.STAGE_HEIGHT - Camera.main.transform.position.y;
        Drag(-y / (Camera.main.orthographicSize * 2f) * Screen.height);
    }

    public StageController Stage(int id) { return StageManager.instance.getController(id); }
    public SpawnController Spawn(int id) { return EngineHost.FindAll<SpawnController>().First(s => s.transform.parent.name == "stage" + id); }

    public object Sql(string query) { return Sql(dir, query); }

    public static object Sql(string dir, string query)
    {
        Directory.CreateDirectory(dir);
        using (SqliteConnection c = new SqliteConnection("URI=file:" + Path.Combine(dir, "nemo.db")))
        {
            c.Open();
            using (SqliteCommand cmd = new SqliteCommand(query, c)) return cmd.ExecuteScalar();
        }
    }

    /// <summary>Quits as the player does, which saves, and starts again on the same database.</summary>
    public Play Restart()
    {
        Application.Quit();
        return new Play(dir);
    }
}
