using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

/// <summary>
/// Runs the built example as its own process in a fresh directory (where PlayerPrefs.json lives),
/// feeds it a command script and reads what it prints.
/// </summary>
public sealed class Session
{
    public readonly string Dir = Directory.CreateTempSubdirectory("game").FullName;
    public string[] Lines { get; private set; }

    /// <summary>Starts from saved data: the JSON that the game keeps under its PlayerPrefs key.</summary>
    public Session(string saved = null)
    {
        if (saved != null)
            File.WriteAllText(Path.Combine(Dir, "PlayerPrefs.json"),
                JsonSerializer.Serialize(new Dictionary<string, string> { ["PersistentData"] = saved }));
    }

    public static Session Play(string script, string saved = null) => new Session(saved).Run(script);

    /// <summary>Starts the game again in the same directory.</summary>
    public Session Run(string script)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            WorkingDirectory = Dir, RedirectStandardInput = true, RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using var process = Process.Start(start)!;
        var errors = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(script);
        process.StandardInput.Close();
        Lines = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        process.WaitForExit();
        Errors = errors.Result;
        return this;
    }

    public string Errors { get; private set; }

    public string[] States => Lines.Where(l => l.StartsWith("state: ")).Select(l => l[7..]).ToArray();

    /// <summary>The output of each `screen`, which always begins with the sound line.</summary>
    public List<string[]> Screens
    {
        get
        {
            var screens = new List<List<string>>();
            foreach (var line in Lines.Where(l => !l.StartsWith("state: ")))
            {
                if (line.StartsWith("AudioManager "))
                    screens.Add(new List<string>());
                screens.LastOrDefault()?.Add(line);
            }
            return screens.Select(s => s.ToArray()).ToList();
        }
    }

    public string[] Screen => Screens.Last();

    public JsonElement Saved
    {
        get
        {
            var prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(
                File.ReadAllText(Path.Combine(Dir, "PlayerPrefs.json")));
            return JsonDocument.Parse(prefs["PersistentData"]).RootElement;
        }
    }

    /// <summary>Goes from the main menu to the map, walks to the stage and enters it with Fire1 held.</summary>
    public static string Enter(int stage) =>
        "click StartGameButton\n" +
        string.Concat(Enumerable.Repeat("down MoveRight\nwait 0.1\nup MoveRight\nwait 1.2\n", stage)) +
        "down Fire1\nwait 1\n";

    /// <summary>What `screen` shows of one object, or null.</summary>
    public static string Line(string[] screen, string path) =>
        screen.FirstOrDefault(l => l == path || l.StartsWith(path + " "));

    public static string[] All(string[] screen, string path) =>
        screen.Where(l => l == path || l.StartsWith(path + " ")).ToArray();

    public static string Text(string[] screen, string path) => Line(screen, path)?.Split('"')[1];

    /// <summary>The position at the end of a line: (x, y, z).</summary>
    public static float[] Pos(string line) =>
        line[(line.LastIndexOf('(') + 1)..^1].Split(", ").Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();

    /// <summary>An image's width and x.</summary>
    public static (float width, float x) Size(string line)
    {
        var w = line.Split(' ');
        var i = Array.IndexOf(w, "width");
        return (float.Parse(w[i + 1], CultureInfo.InvariantCulture), float.Parse(w[i + 3], CultureInfo.InvariantCulture));
    }
}
