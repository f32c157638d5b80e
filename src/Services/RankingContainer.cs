using System.Collections.Generic;

namespace ChroniclesLauncher.Services
{
    /// <summary>
    /// The ranking payload of the server website: one list for each leaderboard tab, each in the
    /// server's rank order.
    /// </summary>
    public sealed class RankingContainer
    {
        public List<RankingPlayer> Players { get; set; } = new();
        public List<RankingPlayer> Divine { get; set; } = new();
        public List<RankingPlayer> Gold { get; set; } = new();
        public List<RankingLegion> Legions { get; set; } = new();
        public List<RankingEudemon> Eudemons { get; set; } = new();
        public List<RankingEudemon> DivineEudemons { get; set; } = new();
        public List<FactionWarMap> FactionWar { get; set; } = new();
    }

    /// <summary>
    /// A player row of the Level, Divine and Gold tabs. Gold is a long because it can pass two
    /// billion.
    /// </summary>
    public sealed class RankingPlayer
    {
        public string Name { get; set; } = "";
        public string ClassName { get; set; } = "";
        public int Level { get; set; }
        public long Gold { get; set; }
        public bool IsOnline { get; set; }
        public string? AvatarPath { get; set; }
    }

    public sealed class RankingLegion
    {
        public string Name { get; set; } = "";
        public string LeaderName { get; set; } = "";
        public long Fund { get; set; }
        public int Members { get; set; }
        public bool IsWinner { get; set; }
        public bool IsOnline { get; set; }
        public string? AvatarPath { get; set; }
    }

    public sealed class RankingEudemon
    {
        public string Name { get; set; } = "";
        public string OwnerName { get; set; } = "";
        public int Level { get; set; }
        public int Star { get; set; }
        public bool IsOnline { get; set; }
        public string? AvatarPath { get; set; }
    }

    public sealed class FactionWarMap
    {
        public string Map { get; set; } = "";
        public List<FactionWarEntry> Entries { get; set; } = new();
    }

    public sealed class FactionWarEntry
    {
        public string Zone { get; set; } = "";
        public string Winner { get; set; } = "";
        public string? AvatarPath { get; set; }
    }
}
