using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part, which Unity's player does for the real game: it builds the scene, runs the
/// frames at 30 a second of game time, and turns typed commands into clicks, key presses and
/// waiting.
/// </summary>
public static class Host {
    public const float frameTime = 1f / 30f;

    //Start: the scene's Awake calls, then the first frame with its Start calls
    public static void start() {
        SceneBuilder.build();
        Engine.runFrame(frameTime);
    }

    //Wait
    public static void wait(float seconds) {
        int frames = (int)Math.Round(seconds / frameTime);
        for (int i = 0; i < frames && !Application.hasQuit; i++) {
            Engine.runFrame(frameTime);
        }
    }

    //Run a Command; returns what it prints
    public static string run(string line) {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds;
        if (words.Length >= 2 && words.Length <= 3 && words[0] == "click") {
            MethodInfo method = typeof(UIManager).GetMethod(words[1]);
            ParameterInfo[] parameters = method == null ? null : method.GetParameters();
            if (parameters != null && parameters.Length == words.Length - 2) {
                object[] args = new object[parameters.Length];
                if (args.Length == 1) { args[0] = argument(parameters[0].ParameterType, words[2]); }
                if (args.Length == 0 || args[0] != null) {
                    method.Invoke(UIManager.Instance, args);
                    Engine.runFrame(frameTime);
                    return "";
                }
            }
        } else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
            wait(seconds);
            return "";
        } else if (words.Length == 2 && words[0] == "key" && Enum.IsDefined(typeof(KeyCode), words[1])) {
            Engine.pressKey(Enum.Parse<KeyCode>(words[1]));
            Engine.runFrame(frameTime);
            return "";
        } else if (words.Length == 1 && words[0] == "show") {
            return show();
        }
        return "can't read: " + line + "\n";
    }

    static object argument(Type type, string word) {
        int number;
        bool flag;
        if (type == typeof(int) && int.TryParse(word, out number)) { return number; }
        if (type == typeof(bool) && bool.TryParse(word, out flag)) { return flag; }
        GameObject go = GameObject.Find(word);
        if (go == null) { return null; }
        if (type == typeof(GameObject)) { return go; }
        if (typeof(Component).IsAssignableFrom(type)) {
            return typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(go, null);
        }
        return null;
    }

    //Show: UIManager's shown objects, and its and the tower info menu's shown texts with what they say
    public static string show() {
        List<string> lines = new List<string>();
        object[] scripts = { UIManager.Instance, TowerManager.Instance.infoTowerMenu.GetComponent<TowerInfoMenu>() };
        foreach (object script in scripts) {
            foreach (FieldInfo f in script.GetType().GetFields()) {
                foreach (object value in SceneBuilder.values(f.GetValue(script))) {
                    if (value is GameObject && ((GameObject)value).activeInHierarchy) {
                        lines.Add(((GameObject)value).name);
                    } else if (value is Text && ((Text)value).gameObject.activeInHierarchy) {
                        lines.Add(((Text)value).name + ": " + ((Text)value).text);
                    }
                }
            }
        }
        return string.Join("\n", lines) + "\n";
    }
}
