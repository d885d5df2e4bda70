using System;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, builds the boot scene and runs the console player in real
/// time. Commands come from standard input (see the README).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Debug.Level = args.Length > 0 && args[0] == "--log" ? LogType.Log : LogType.Warning;
        Scenes.Register();
        Scenes.Boot();
        Player.RunConsole(Console.In, Console.Out);
    }
}
