/*
 * Runs the duel from the console. It builds the scene and runs one frame, then turns each input
 * line into a key press, a wait of some frames, or a call to one of the scripts' callbacks. After
 * each command it flushes the folded console output and prints a status line read from the scene's
 * objects. A line that matches no command prints the command list instead and gets no status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene, then reads one command a line until the end of the input
/// and prints what the screen and speakers would show, with a status line after each command.
/// </summary>
public static class Program
{
    const string Commands = "space, up, down, attack, wait S, skybox, start, time";

    public static void Main()
    {
        // Invariant culture makes the "0.00" formats print a dot and makes "wait 0.5" parse with a
        // dot, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var scene = new SceneBuilder();
        // This first frame runs every enabled script's Start before the first status line reads
        // their fields.
        Host.Frame();
        Console.WriteLine("Commands: " + Commands);
        Console.WriteLine(Status(scene));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // With piped input the command is echoed, so the transcript shows each command above
            // its output.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            if (!Run(scene, line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Console.WriteLine((line.Trim() == "" ? "empty command" : "unknown command \"" + line.Trim() + "\"") + "; the commands are " + Commands);
                continue;
            }
            // Writes out the last folded line before the status line, so the output stays in
            // order.
            Host.Flush();
            Console.WriteLine(Status(scene));
        }
        Host.Flush();
    }

    static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
    {
        ["space"] = KeyCode.Space,
        ["up"] = KeyCode.UpArrow,
        ["down"] = KeyCode.DownArrow,
        ["attack"] = KeyCode.A,
    };

    static bool Run(SceneBuilder scene, string[] words)
    {
        // Only a lone key word is a key press; "up 2" falls through to the switch and ends up
        // unknown.
        if (words.Length == 1 && Keys.TryGetValue(words[0], out KeyCode key))
        {
            Host.PressKey(key);
            return true;
        }
        float seconds = 0;
        switch (words.FirstOrDefault())
        {
            // Extra words, unparsable text or a negative number all reach the default case; "wait
            // -1" is reported as an unknown command.
            case "wait" when words.Length == 2 && float.TryParse(words[1], out seconds) && seconds >= 0:
                Host.Wait(seconds);
                break;
            // The callbacks that Unity would call from a button or an animation event.
            case "skybox" when words.Length == 1:
                scene.SkyboxRotator.ToggleSkyboxRotation();
                break;
            case "start" when words.Length == 1:
                scene.NotesSpawning.StartGame();
                break;
            case "time" when words.Length == 1:
                scene.NotesSpawning.PrintTime();
                break;
            default:
                return false;
        }
        return true;
    }

    static string Status(SceneBuilder scene)
    {
        Transform[] notes = scene.Notes();
        // Each note's height maps back to a lane; a note at y 2 shows as lane 0.
        string noteList = string.Join(", ", notes.Select(n => "lane " + SceneBuilder.Lane(n.position.y) + " at " + n.position.z.ToString("0.0")));
        // The notes count as hidden if any listed note has its sprite renderer disabled.
        bool hidden = notes.Any(n => !n.GetComponentInChildren<SpriteRenderer>().enabled);
        var parts = new[]
        {
            "song " + SceneBuilder.Get<float>(scene.NotesSpawning, "timer").ToString("0.00") + " s",
            "lane " + SceneBuilder.Lane(scene.Indicator.transform.position.y),
            "power " + scene.Indicator.PowerValue() + "/10",
            "monster bar " + scene.Indicator.EnemyPowerValue() + "/10",
            "mermaid " + scene.Mermaid.Life + ", monster " + scene.Monster.Life,
            "notes " + notes.Length + (hidden ? " hidden" : "") + (notes.Length > 0 ? ": " + noteList : ""),
            scene.Title.gameObject.activeInHierarchy ? "title \"" + scene.Title.text + "\"" : null,
            Time.timeScale == 0 ? "paused" : "playing",
            "skybox " + RenderSettings.skybox.GetFloat("_Rotation").ToString("0.0"),
        };
        // Drops the title part, which is null while the title is inactive.
        return string.Join(" | ", parts.Where(p => p != null));
    }
}
