// Stand-in for the AppsFlyer SDK: an event is written to the console, not sent.
using System;
using System.Collections.Generic;

public static class AppsFlyer {
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) {
        List<string> values = new List<string>();
        foreach (KeyValuePair<string, string> kv in eventValues) { values.Add(kv.Key + "=" + kv.Value); }
        Console.WriteLine("AppsFlyer event: " + eventName + " " + string.Join(" ", values));
    }
}
