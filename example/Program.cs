// The start: does the host's part. It starts the score service's stand-in, builds the levels,
// loads level 0 and runs frames while it reads commands, one a line, from standard input.
//   DRIFT_PREFS   the PlayerPrefs file (default: playerprefs.json in the working folder)
//   SCOREOID_URL  the score service's "…/api/" address (default: the stand-in, started here)
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// ScoreoidUrl must be set before Register and LoadLevel, because the menu copies it when
    /// built. Engine.Reset takes the prefs path before any level loads. The loop ends on quit or at
    /// end of input. A failing command prints its message after "? " and the loop goes on. The
    /// result is always 0.
    /// </summary>
    public static int Main(string[] args)
    {
        string url = Environment.GetEnvironmentVariable("SCOREOID_URL");
        Scoreoid.ScoreoidServer server = null;
        // With SCOREOID_URL unset or empty, a score server is started here with the Crypto pair,
        // and its Url is used.
        if (string.IsNullOrEmpty(url))
        {
            server = new Scoreoid.ScoreoidServer(Crypto.Encrypt, Crypto.Decrypt);
            server.Start();
            url = server.Url;
        }
        Levels.ScoreoidUrl = url;
        Levels.Register();
        Engine.Reset(Environment.GetEnvironmentVariable("DRIFT_PREFS") ?? "playerprefs.json");
        Engine.LoadLevel(Levels.Boot);
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            try { Commands.Run(line); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
        }
        // The engine saves the prefs when the program ends.
        PlayerPrefs.Save();
        // Only a server started by this method is stopped.
        if (server != null) server.Stop();
        return 0;
    }
}

/// <summary>The player's input, one command a line; after each, one frame runs (wait N: N frames).</summary>
public static class Commands
{
    public static void Run(string line)
    {
        // A blank line, or a first word starting with "#", returns before any frame runs. A
        // missing argument throws IndexOutOfRangeException, which Main reports.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        int frames = 1;
        switch (w[0])
        {
            case "click": Send(w[1], "OnClick", null); break;
            case "press": Send(w[1], "OnPress", true); break;
            case "release": Send(w[1], "OnPress", false); break;
            case "slide": Find(w[1]).GetComponent<UISlider>().sliderValue = Number(w[2]); break;
            // Rest keeps the spaces inside the text. For example, "type PlayerName Red Fox" sets
            // the label to "Red Fox".
            case "type": Find(w[1]).GetComponent<UILabel>().text = Rest(line, 2); break;
            case "key": Input.SetKey(Key(w[1]), true); break;
            case "unkey": Input.SetKey(Key(w[1]), false); break;
            case "mouse":
                Input.SetMousePosition(new Vector3(Number(w[1]), Number(w[2]), 0));
                // A fourth word "down" presses button 0, and any other word releases it. With no
                // fourth word the button state is left unchanged.
                if (w.Length > 3) Input.SetMouseButton(0, w[3] == "down");
                break;
            case "scroll": Input.Scroll(Number(w[1])); break;
            case "move":
                Transform t = Find(w[1]).transform;
                t.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
                // Only the yaw is set; pitch and roll become 0.
                if (w.Length > 5) t.eulerAngles = new Vector3(0, Number(w[5]), 0);
                break;
            case "speed": Find(w[1]).GetComponent<Rigidbody>().velocity = new Vector3(Number(w[2]), Number(w[3]), Number(w[4])); break;
            // "wait 0" runs no frame.
            case "wait": frames = int.Parse(w[1], CultureInfo.InvariantCulture); break;
            // The text is printed before this command's frame runs.
            case "show": Console.Write(w.Length > 1 ? ShowObject(Rest(line, 1)) : Show()); break;
            // This returns before RunFrames, so quit runs no frame.
            case "quit": Engine.QuitRequested = true; return;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
        Engine.RunFrames(frames);
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same in every locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    /// <summary>
    /// Key names match case-insensitively, so "space" and "Space" give the same KeyCode.
    /// </summary>
    static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

    /// <summary>
    /// This drops the first `words` words and the spaces after each. For example, "type Label  a
    /// b" with 2 gives "a  b", keeping the spaces inside the rest.
    /// </summary>
    static string Rest(string line, int words)
    {
        string rest = line.TrimStart();
        for (int i = 0; i < words; i++)
        {
            int space = rest.IndexOf(' ');
            rest = space < 0 ? string.Empty : rest.Substring(space + 1).TrimStart();
        }
        return rest;
    }

    /// <summary>
    /// GameObject.Find sees only active objects; a miss becomes an ArgumentException. ShowObject
    /// uses Engine.FindAny instead.
    /// </summary>
    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) throw new ArgumentException("no active object named " + name);
        return go;
    }

    /// <summary>
    /// DontRequireReceiver means an object with no handler for the message raises no error.
    /// </summary>
    static void Send(string name, string message, object arg)
    {
        Find(name).SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Escaping newlines keeps each label on one output line.
    /// </summary>
    static string Text(string s) { return s.Replace("\n", "\\n"); }

    /// <summary>The active labels, the sounds playing, the listener and the time scale.</summary>
    public static string Show()
    {
        StringBuilder b = new StringBuilder("level " + Application.loadedLevel + "\n");
        foreach (UILabel label in Everything<UILabel>())
            b.Append("  ").Append(label.name).Append(": ").Append(Text(label.text)).Append('\n');
        foreach (AudioSource source in Everything<AudioSource>())
            foreach (var sound in source.Sounding())
                b.AppendFormat(CultureInfo.InvariantCulture, "  sound {0}: {1} (volume {2:0.##}{3})\n", source.name, sound.Key.name, sound.Value, source.mute ? ", muted" : "");
        b.AppendFormat(CultureInfo.InvariantCulture, "  AudioListener volume {0:0.##}, pause {1}; Time.timeScale {2:0.##}\n", AudioListener.volume, AudioListener.pause, Time.timeScale);
        return b.ToString();
    }

    /// <summary>
    /// Gathers every T under each root that Engine.Roots returns, in root order.
    /// </summary>
    static System.Collections.Generic.List<T> Everything<T>() where T : Component
    {
        System.Collections.Generic.List<T> all = new System.Collections.Generic.List<T>();
        foreach (GameObject root in Engine.Roots())
            all.AddRange(root.GetComponentsInChildren<T>());
        return all;
    }

    /// <summary>Whether the object is active, and its label, slider, checkbox or sprite state.</summary>
    public static string ShowObject(string name)
    {
        GameObject go = Engine.FindAny(name);
        if (go == null) return "  " + name + ": no such object\n";
        StringBuilder b = new StringBuilder("  " + name + ": " + (go.activeInHierarchy ? "active" : "inactive"));
        // The position and angles are printed only for objects that carry none of the four UI
        // components.
        if (go.GetComponent<UILabel>() == null && go.GetComponent<UISlider>() == null && go.GetComponent<UICheckbox>() == null && go.GetComponent<UISprite>() == null)
            b.Append(", at " + go.transform.position + " turned " + go.transform.eulerAngles);
        ParticleSystem particles = go.GetComponent<ParticleSystem>();
        if (particles != null) b.Append(particles.isPlaying ? ", particles playing" : ", particles stopped");
        AudioSource source = go.GetComponent<AudioSource>();
        if (source != null)
            b.AppendFormat(CultureInfo.InvariantCulture, ", audio {0} {1} (volume {2:0.##}{3})", source.clip != null ? source.clip.name : "none",
                source.isScheduled ? "scheduled" : source.isPlaying ? "playing" : "stopped", source.volume, source.mute ? ", muted" : "");
        UILabel label = go.GetComponent<UILabel>();
        if (label != null) b.Append(", label \"" + Text(label.text) + "\"");
        UISlider slider = go.GetComponent<UISlider>();
        if (slider != null) b.AppendFormat(CultureInfo.InvariantCulture, ", slider {0:0.###}", slider.sliderValue);
        UICheckbox box = go.GetComponent<UICheckbox>();
        if (box != null) b.Append(", checkbox " + (box.isChecked ? "checked" : "unchecked") + (box.enabled ? "" : " (disabled)"));
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null) b.AppendFormat(CultureInfo.InvariantCulture, ", sprite fill {0:0.###}", sprite.fillAmount);
        return b.Append('\n').ToString();
    }
}
