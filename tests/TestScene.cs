using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scene as the example does, in a folder of its own for the save and the server file.
/// </summary>
public static class TestScene {
    public static string start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string save = null, string server = null) {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        Application.platform = platform;
        if (save != null) { File.WriteAllText(Path.Combine(dir, "save.json"), save); }
        if (server != null) { File.WriteAllText(Path.Combine(dir, "server.json"), server); }
        Host.start();
        return dir;
    }

    // Wave enemies and orcs stand at the path's start, so that none leaks while a test waits.
    public static void holdEnemies() {
        EnemyManager.Instance.enemyPrefab.speed = 0;
        foreach (Enemy enemy in EnemyManager.Instance.listCurrEnemies) { enemy.speed = 0; }
    }

    // Ends the tutorial, which gates the event and pack windows.
    public static void endTutorial() {
        DataManager.Instance.onTutNum = 99;
    }
}
