// Stand-in host for the game and its BepInEx loader: loads the plug-in DLL named on the command line,
// makes one player on one landed planet, and plays one frame for each line read from standard input
// (the lines are listed in README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx;
using UnityEngine;

public class Host
{
    private const int Width = 1024;
    private readonly List<object> plugins = new List<object>();
    private readonly BuildTool_Reform tool;
    private readonly StringBuilder output = new StringBuilder();
    private int mouseX, mouseY;

    public static void Main(string[] args)
    {
        var host = new Host(args[0]);
        Console.Write(host.output);
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(host.Play(line));
    }

    public Host(string pluginPath)
    {
        // The game's folder ends with '/': the plug-in puts '\' before the folder it opens, which
        // Mono's parsing of a started program's arguments drops.
        Paths.GameRootPath = Directory.GetCurrentDirectory() + "/";
        var factory = new PlanetFactory(new PlatformSystem(Width, Screen.height));
        GameMain.localPlanet = new PlanetData { factory = factory };
        tool = new BuildTool_Reform { factory = factory };
        GameMain.mainPlayer = new Player { controller = new PlayerController { actionBuild = new PlayerAction_Build { reformTool = tool } } };
        tool.player = GameMain.mainPlayer;
        foreach (Type type in Assembly.LoadFrom(pluginPath).GetTypes().Where(t => t.IsDefined(typeof(BepInPlugin), false)))
            plugins.Add(Activator.CreateInstance(type));
        Call("Start");
    }

    // Plays the line's frames and returns what it printed.
    public string Play(string line)
    {
        output.Clear();
        string[] words = line.Split(' ');
        int[] numbers = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : 0).ToArray();
        switch (words[0])
        {
            case "key":
                Frame(false, words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray());
                break;
            case "click":
                (mouseX, mouseY) = (numbers[0], numbers[1]);
                Frame(true);
                Frame(false);
                break;
            case "drag":
                (mouseX, mouseY) = (numbers[0], numbers[1]);
                Frame(true);
                (mouseX, mouseY) = (numbers[2], numbers[3]);
                Frame(true);
                Frame(false);
                break;
            case "type":
                GUI.typed = line.Substring(5);
                Frame(false);
                break;
            case "tool":
                tool.active = words[1] == "on";
                Frame(false);
                break;
            case "sand":
                GameMain.mainPlayer.sandCount = numbers[0];
                Frame(false);
                break;
            default:
                Frame(false);
                Print(words[0], numbers);
                break;
        }
        return output.ToString();
    }

    private void Print(string what, int[] numbers)
    {
        PlatformSystem platform = GameMain.localPlanet.factory.platformSystem;
        if (what == "screen")
            GUI.drawn.ForEach(control => output.AppendLine(control));
        else if (what == "palette")
            output.AppendLine(string.Join(" ", platform.reformCustomColors));
        else if (what == "tiles")
            for (int row = numbers[1]; row < numbers[1] + numbers[3]; row++)
                output.AppendLine(string.Join(" ", Enumerable.Range(numbers[0], numbers[2]).Select(column =>
                {
                    int index = platform.IndexAt(column, row);
                    return index < 0 || platform.reformData[index] == 0 ? "." : platform.GetReformColor(index).ToString();
                })));
        else
            output.AppendLine("unknown line: " + what);
    }

    // One frame: the plug-in's Update, the reform tool's raycast and action, then the plug-in's OnGUI.
    private void Frame(bool held, params KeyCode[] keys)
    {
        Input.keys = new HashSet<KeyCode>(keys);
        Input.mouseDown = held && !Input.mouseHeld;
        Input.mouseUp = !held && Input.mouseHeld;
        Input.mouseHeld = held;
        Input.mousePosition = new Vector3(mouseX, Screen.height - mouseY, 0);
        Call("Update");
        if (tool.active) Catch(tool.UpdateRaycast);
        if (tool.active && Input.mouseDown) Catch(tool.ReformAction);
        GUI.drawn.Clear();
        Call("OnGUI");
        GUI.typed = null;
    }

    // The plug-in's methods are called by name, as Unity does; what they throw is printed and play goes on.
    private void Call(string method)
    {
        foreach (object plugin in plugins)
            Catch(() => plugin.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null));
    }

    private void Catch(Action action)
    {
        try { action(); }
        catch (Exception e) { output.AppendLine((e is TargetInvocationException ? e.InnerException : e).ToString()); }
    }
}
