using System;
using UnityEngine;

/// <summary>
/// Starts the game and reads commands from standard input, one a line, until the input ends or the
/// game quits; the end of the input quits the game. `--platform Android` or `--platform WebGLPlayer`
/// picks the platform.
/// </summary>
public static class Program {
    public static void Main(string[] args) {
        for (int i = 0; i + 1 < args.Length; i++) {
            if (args[i] == "--platform") { Application.platform = Enum.Parse<RuntimePlatform>(args[i + 1]); }
        }
        Host.start();
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
            Console.Write(Host.run(line));
        }
        if (!Application.hasQuit) { Application.Quit(); }
    }
}
