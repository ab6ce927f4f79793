/*
 * Holds one game's metadata: mode, format, region, season, both players' classes, ranks and
 * results, card lists, duration, turns and replay link. It is the GameInfo field of GameStats, so
 * these public properties are what gets written to the stats XML and sent in the JSON upload.
 */
using System.Collections.Generic;
using Hearthstone_Deck_Tracker;

#pragma warning disable 1591

namespace HDT.Plugins.DataReaper
{
    public class GameInfo
    {
        public string UserKey { get; set; }
        public string GameId { get; set; }
        public string GameFormat { get; set; }
        public string GameMode { get; set; }
        public string Region { get; set; }
        public int RankedSeasonId { get; set; }
        public string PlayerClass { get; set; }
        public int PlayerRank { get; set; }
        public int PlayerLegendRank { get; set; }
        public bool PlayerWin { get; set; }
        public int OpponentRank { get; set; }
        public string OpponentClass { get; set; }
        public int OpponentLegendRank { get; set; }
        public bool OpponentCoin { get; set; }
        public bool OpponentWin { get; set; }
        /// <summary>
        /// PlayerCards, OpponentCards and PlayerDeck have no initializer, so they are null until
        /// something assigns them.
        /// </summary>
        public List<string> PlayerCards { get; set; }
        public List<string> OpponentCards { get; set; }
        public double Duration { get; set; }
        public int FriendlyPlayerId { get; set; }
        public bool HasLegendRank { get; set; }
        public string OpponentName { get; set; }
        public string PlayerName { get; set; }
        public int Turns { get; set; }
        public string Time { get; set; }
        public string ReplayUrl { get; set; }
        public List<string> PlayerDeck { get; set; }
    }
}
