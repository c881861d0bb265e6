using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, through its levels and commands, on a prefs file of the test's own.</summary>
public abstract class Play : IDisposable
{
    protected readonly Scoreoid.ScoreoidServer server = new Scoreoid.ScoreoidServer(Crypto.Encrypt, Crypto.Decrypt);
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "drift-test-" + Guid.NewGuid() + ".json");

    protected Play()
    {
        server.Start();
        Levels.ScoreoidUrl = server.Url;
        Levels.Register();
        Engine.Out = TextWriter.Null;
        Engine.ThrowExceptions = true;
        Boot();
    }

    /// <summary>A fresh start of the program: level 0, then the frames that reach the menu.</summary>
    protected void Boot()
    {
        Engine.Reset(prefs);
        Engine.LoadLevel(Levels.Boot);
        Engine.RunFrames(2);
    }

    protected void Restart()
    {
        PlayerPrefs.Save();
        Boot();
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    protected static GameObject Object(string name) { return Engine.FindAny(name); }
    protected static T Get<T>(string name) where T : Component { return Object(name).GetComponent<T>(); }
    protected static string Text(string name) { return Get<UILabel>(name).text; }
    protected static bool Active(string name) { return Object(name).activeInHierarchy; }
    protected static PersistentData Data { get { return (PersistentData)UnityEngine.Object.FindObjectOfType(typeof(PersistentData)); } }
    protected static MenuManager Menu { get { return (MenuManager)UnityEngine.Object.FindObjectOfType(typeof(MenuManager)); } }
    protected static RaceManager Race { get { return Get<RaceManager>("RaceManager"); } }
    protected static GameObject Car { get { return Race.playerCar; } }

    /// <summary>From the menu to the race's "GO!" on a track (1: race track, 2: its reverse).</summary>
    protected static void ToRace(int track = 1, bool freeride = false)
    {
        Run("click RaceButton", "click SelectButton");
        while (Data.selectedTrack != track) Run("click RightArrow");
        if (freeride) Run("click FreerideCheckbox");
        Run("click SelectButton", "wait 2", "mouse 500 300 down", "mouse 500 300 up", "wait 260");
    }

    /// <summary>Puts the car there, heading yaw, moving at that velocity, for some frames.</summary>
    protected static void Drive(float x, float z, float yaw, float vx, float vz, int frames)
    {
        Car.transform.position = new Vector3(x, 0.6f, z);
        Car.transform.eulerAngles = new Vector3(0, yaw, 0);
        Car.GetComponent<Rigidbody>().velocity = new Vector3(vx, 0, vz);
        Engine.RunFrames(frames);
    }

    /// <summary>One lap of the race track: a slide over the start line, the three checkpoints, the finish.</summary>
    protected static void Lap()
    {
        Drive(-10, -30, 60, 20, 0, 40);
        Drive(50, -10, 0, 0, 20, 40);
        Drive(10, 30, 270, -20, 0, 40);
        Drive(-50, 10, 180, 0, -20, 40);
        Drive(-10, -30, 90, 20, 0, 40);
    }

    public void Dispose()
    {
        server.Stop();
        File.Delete(prefs);
    }
}
