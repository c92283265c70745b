/*
 * Reads settings.json from the Resources folder under the program's base directory once, the first
 * time any Cfg member is used, with enums written as their names. A missing or malformed file
 * makes that first use throw. GameCfg is built once from the file's game type, while
 * ForceDebugDisable is set at run time and not read from the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SolreTec
{
    public enum UrlType
    {
        Local,
        Remote
    }

    public enum EGameType
    {
        Unknown,
        Rocket,
        FruitsSlot,
        MiniApps
    }

    public class ServerDataConnection
    {
        public string AddressTcp { get; set; }
        public int PortTcp { get; set; }
    }

    public class GameConfig
    {
        public EGameType GameType { get; set; }
    }

    // The settings file that ships with the game: Resources/settings.json beside the program.
    public static class Cfg
    {
        private class SettingsFile
        {
            public string Version { get; set; }
            public EGameType GameType { get; set; }
            /// <summary>
            /// Server entries keyed by UrlType name, "Local" or "Remote".
            /// </summary>
            public Dictionary<UrlType, ServerDataConnection> Servers { get; set; }
            public int HttpPort { get; set; }
            public string VideoUrl { get; set; }
            public int RoundSeconds { get; set; }
            public long StartBalance { get; set; }
        }

        private static readonly SettingsFile Data = JsonSerializer.Deserialize<SettingsFile>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "settings.json")),
            new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } });

        public static Dictionary<UrlType, ServerDataConnection> ServerConnectionConfig => Data.Servers;
        public static GameConfig GameCfg { get; } = new GameConfig { GameType = Data.GameType };
        public static string Version => Data.Version;
        public static bool ForceDebugDisable { get; set; }
        public static int HttpPort => Data.HttpPort;
        public static string VideoUrl => Data.VideoUrl;
        public static int RoundSeconds => Data.RoundSeconds;
        public static long StartBalance => Data.StartBalance;
    }
}
