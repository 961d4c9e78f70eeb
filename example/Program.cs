// The start: does Unity's part. It builds the scene (Scene.cs), runs frames and reads commands from
// standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using CnControls;
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Parsing and printing use the invariant culture, so "wait 0.5" and "set MusicSlider 0.5"
        // parse with a dot and the F1 values in Screen print with one, whatever the machine's
        // locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Each game state change is printed as it happens, in among the output of the commands.
        GameManager.OnGameStateChanged += state => Console.WriteLine("state: " + state);
        // Quitting prints "quit" and ends the process at once, so no later input line is read.
        Application.quitting += () =>
        {
            Console.WriteLine("quit");
            Environment.Exit(0);
        };
        Scene.Build();
        // The first frame starts what the scene woke.
        PlayerLoop.RunFrame();

        string line;
        // The loop ends when standard input ends (ReadLine gives null); Main then returns without
        // running more frames.
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped.
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            switch (words[0])
            {
                case "wait":
                    // Seconds become a whole number of frames: "wait 0.5" gives 0.5 / (1/60) = 30
                    // frames, and "wait 0.01" gives 0.6, which rounds to 1.
                    var frames = (int)Math.Round(float.Parse(words[1]) / PlayerLoop.FrameTime);
                    for (var i = 0; i < frames; i++)
                        PlayerLoop.RunFrame();
                    break;
                case "click":
                    // The optional third word is a 1-based index among the matches: "click
                    // WeaponButton 3" skips two and takes the third; with fewer matches the button
                    // is null and Act reports it as not on screen.
                    var n = words.Length > 2 ? int.Parse(words[2]) : 1;
                    var button = Shown<Button>(words[1]).Skip(n - 1).FirstOrDefault();
                    Act(words[1], button, () => button.onClick.Invoke());
                    break;
                case "down":
                    // A button pressed with down stays held until the matching up, across any
                    // number of waits.
                    CnInputManager.Press(words[1]);
                    break;
                case "up":
                    CnInputManager.Release(words[1]);
                    break;
                case "set":
                    // A slider is looked for first; only if none matches is the name used for a
                    // toggle, which is set on for the word "on" and off for any other word.
                    var slider = Shown<Slider>(words[1]).FirstOrDefault();
                    var toggle = Shown<Toggle>(words[1]).FirstOrDefault();
                    if (slider)
                        Act(words[1], slider, () => slider.value = float.Parse(words[2]));
                    else
                        Act(words[1], toggle, () => toggle.isOn = words[2] == "on");
                    break;
                case "screen":
                    Screen();
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
    }

    /// <summary>
    /// Components of type T from FindObjectsOfType whose game object passes PathEndsWith(name), in
    /// the order FindObjectsOfType gives them.
    /// </summary>
    static T[] Shown<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.PathEndsWith(name)).ToArray();

    /// <summary>A click or drag is handled within a frame, as the engine's event system does.</summary>
    static void Act(string name, Component target, Action action)
    {
        // The engine object's bool conversion is false for null and for destroyed objects, so both
        // are reported as not on screen and no frame runs.
        if (!target)
        {
            Console.WriteLine("not on screen: " + name);
            return;
        }
        try
        {
            action();
        }
        catch (Exception e)
        {
            // A failing handler is logged and the frame below still runs, so the command loop goes
            // on.
            Debug.LogError(e);
        }
        // One frame runs after every action, so the Starts, Updates and destroys it caused have
        // happened before the next command is read.
        PlayerLoop.RunFrame();
    }

    /// <summary>What would be drawn (and heard): one line an object, with its text, value or size.</summary>
    static void Screen()
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            var go = t.gameObject;
            // Only objects with something visible or audible, or the camera, are listed; bare
            // transforms and managers are skipped.
            var drawn = go.GetComponent<Graphic>() || go.GetComponent<Button>() || go.GetComponent<Slider>() ||
                        go.GetComponent<Toggle>() || go.GetComponent<Renderer>() ||
                        go.GetComponent<MainCameraController>() || go.GetComponent<AudioSource>();
            if (!drawn)
                continue;
            var parts = new System.Collections.Generic.List<string> { go.Path };
            if (go.GetComponent<TMP_Text>() is { } text)
                parts.Add("\"" + text.text + "\"");
            if (go.GetComponent<Slider>() is { } slider)
                parts.Add(slider.value.ToString("F1"));
            if (go.GetComponent<Toggle>() is { } toggle)
                parts.Add(toggle.isOn ? "on" : "off");
            if (go.GetComponent<Image>() is { } image)
                parts.Add($"width {image.rectTransform.sizeDelta.x:F1} x {image.rectTransform.anchoredPosition.x:F1}");
            foreach (var source in go.GetComponents<AudioSource>())
                parts.Add($"sound \"{(source.clip ?? source.lastOneShot)?.name}\" volume {source.volume:F1}" +
                          (source.isPlaying ? " playing" : source.isPaused ? " paused" : ""));
            // Objects on the canvas are placed in UI space, so only objects outside it get their
            // world position.
            if (go.Path != "Canvas" && !go.Path.StartsWith("Canvas/"))
                parts.Add(t.position.ToString());
            Console.WriteLine(string.Join(" ", parts));
        }
    }
}
