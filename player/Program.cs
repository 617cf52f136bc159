/*
 * Runs the game from a text script. It builds and steps the first scene, then reads standard input
 * line by line and splits each line into words, and Run sends the first word to Host, Driver or
 * Scenes. Each line that is neither blank nor a # line is echoed with "> " before its result, and
 * Run reports any scene change after the command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: builds the first scene, then reads commands from standard input, one a line, runs the
/// frames they ask for and prints what the game logs.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Subscribed before the first scene loads, so lines logged while it is built are printed
        // too.
        Driver.LogWritten += line => Console.WriteLine(line);
        Scenes.RegisterAll();
        Driver.LoadScene(Scenes.First);
        Driver.Step();
        Console.WriteLine("[player] scene \"" + Application.loadedLevelName + "\" is up; commands: wait S, click NAME, tap X Y, drag X1 Y1 X2 Y2 S, show [NAME], load SCENE, quit");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped without an echo.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                // Run returns false only for quit. End of input also ends the loop, and Main
                // returns 0 either way.
                if (!Run(words)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // "tap 1" fails when it reads w[2], and "wait x" fails to parse. Both are reported
                // and reading goes on; any other exception leaves Main.
                Console.WriteLine("[player] could not read that command: " + e.Message);
            }
        }
        return 0;
    }

    /// <summary>
    /// The invariant culture makes "0.5" read as a half on every locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static bool Run(string[] w)
    {
        string scene = Application.loadedLevelName;
        switch (w[0])
        {
            case "quit":
                return false;
            case "wait":
                Driver.Run(F(w[1]));
                break;
            case "click":
                // A name's words are joined again with single spaces, so "click Play  Button"
                // looks for "Play Button".
                Console.WriteLine(Host.Click(string.Join(" ", w.Skip(1))));
                Driver.Step();
                break;
            case "tap":
                Host.Tap(new Vector2(F(w[1]), F(w[2])));
                break;
            case "drag":
                Host.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])), w.Length > 5 ? F(w[5]) : 0.5f);
                break;
            case "load":
                Scenes.LoadLevel(string.Join(" ", w.Skip(1)));
                Driver.Step();
                break;
            case "show":
                Console.Write(Host.Show(w.Length > 1 ? string.Join(" ", w.Skip(1)) : null));
                break;
            default:
                Console.WriteLine("[player] unknown command \"" + w[0] + "\"");
                break;
        }
        if (Application.loadedLevelName != scene)
            Console.WriteLine("[player] scene \"" + Application.loadedLevelName + "\" is up");
        return true;
    }
}
