// Stand-in for the game's PlayFab server: no network. The title's event data is read from
// server.json beside the save (Application.persistentDataPath); while that file is there sign-in
// succeeds, and without it the server can't be reached.
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace PlayFab {
    public class BountyData {
        public int enemy;
        public double maxHp;
        public double currHp;
    }

    public class TitleData {
        // 0 when the title has no tournament, else its phase (1-4).
        public int tournament;
        // null when the title has no bounty boss.
        public BountyData bounty;
    }

    public static class PlayFabServer {
        static string filePath { get { return Path.Combine(Application.persistentDataPath, "server.json"); } }

        public static bool SignIn() {
            return File.Exists(filePath);
        }

        public static TitleData GetTitleData() {
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
            return JsonSerializer.Deserialize<TitleData>(File.ReadAllText(filePath), options);
        }
    }
}
