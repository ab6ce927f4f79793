// Stand-in for the host program, Hearthstone Deck Tracker, a Windows WPF desktop app that is not rebuilt here.
// It holds only what the plug-in uses. Its IPlugin leaves out the real host's WPF MenuItem, which doesn't load under Mono.
// Run: mono HearthstoneDeckTracker.exe <plug-in dll> <game file>
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Hearthstone_Deck_Tracker.API;
using Hearthstone_Deck_Tracker.Hearthstone;
using Hearthstone_Deck_Tracker.Plugins;
using Hearthstone_Deck_Tracker.Stats;

namespace Hearthstone_Deck_Tracker
{
    public static class Config
    {
        public static string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HearthstoneDeckTracker");
    }

    public static class Core
    {
        public static Game Game { get; } = new Game();
    }

    public class Game
    {
        public int Turn { get; set; }
        public GameStats CurrentGameStats { get; set; }
        /// <summary>
        /// Returns whatever Turn was last set, where the real tracker reads the turn from the live
        /// game's state.
        /// </summary>
        public int GetTurnNumber() => Turn;
    }

    public static class Host
    {
        public static void Main(string[] args)
        {
            var plugins = Assembly.LoadFrom(args[0]).GetTypes().Where(typeof(IPlugin).IsAssignableFrom).Select(t => (IPlugin)Activator.CreateInstance(t)).ToList();
            plugins.ForEach(p => p.OnLoad());
            Play(File.ReadAllLines(args[1]));
            Console.WriteLine("Game over. Press Enter to close.");
            Console.ReadLine();
            plugins.ForEach(p => p.OnUnload());
        }

        // A game file: "play <turn> <Player|Opponent> <card id> <cost> <name>" for each play, "<record property> <value>" for the record.
        public static void Play(IEnumerable<string> lines)
        {
            // Raises the start, play and end events in one synchronous pass over a text file,
            // where the real tracker raises them while it watches a game.
            var stats = Core.Game.CurrentGameStats = new GameStats();
            GameEvents.OnGameStart.ForEach(a => a());
            foreach (var line in lines.Where(l => l.Trim() != "" && !l.StartsWith("#")))
            {
                var w = line.Split(new[] { ' ' }, 6);
                if (w[0] == "play")
                {
                    Core.Game.Turn = int.Parse(w[1]);
                    var card = new Card { Id = w[3], Cost = int.Parse(w[4]), Name = w[5] };
                    (w[2] == "Player" ? GameEvents.OnPlayerPlay : GameEvents.OnOpponentPlay).ForEach(a => a(card));
                    continue;
                }
                var property = typeof(GameStats).GetProperty(w[0]);
                var value = line.Substring(w[0].Length + 1);
                property.SetValue(stats, property.PropertyType == typeof(List<string>) ? value.Split(',').ToList() : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
            }
            GameEvents.OnGameEnd.ForEach(a => a());
        }
    }
}

namespace Hearthstone_Deck_Tracker.Plugins
{
    public interface IPlugin
    {
        string Name { get; }
        string Description { get; }
        string ButtonText { get; }
        string Author { get; }
        Version Version { get; }
        void OnLoad();
        void OnUnload();
        void OnButtonPress();
        void OnUpdate();
    }
}

namespace Hearthstone_Deck_Tracker.API
{
    public static class GameEvents
    {
        public static readonly List<Action> OnGameStart = new List<Action>(), OnGameEnd = new List<Action>();
        public static readonly List<Action<Card>> OnPlayerPlay = new List<Action<Card>>(), OnOpponentPlay = new List<Action<Card>>();
    }
}

namespace Hearthstone_Deck_Tracker.Hearthstone
{
    public class Card
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Cost { get; set; }
    }
}

namespace Hearthstone_Deck_Tracker.Stats
{
    public enum GameResult { None, Win, Loss, Draw }

    // The host's record of a game.
    public class GameStats
    {
        public string GameId { get; set; }
        public string Format { get; set; }
        public string GameMode { get; set; }
        public string Region { get; set; }
        public int RankedSeasonId { get; set; }
        public string PlayerHero { get; set; }
        public int Rank { get; set; }
        public int LegendRank { get; set; }
        public GameResult Result { get; set; }
        public int OpponentRank { get; set; }
        public string OpponentHero { get; set; }
        public int OpponentLegendRank { get; set; }
        public bool OpponentCoin { get; set; }
        public double Duration { get; set; }
        public int FriendlyPlayerId { get; set; }
        public string OpponentName { get; set; }
        public string PlayerName { get; set; }
        public int Turns { get; set; }
        /// <summary>
        /// StartTime is a string here; the real tracker's record holds it as a DateTime.
        /// </summary>
        public string StartTime { get; set; }
        public string ReplayUrl { get; set; }
        public List<string> PlayerDeck { get; set; }
    }
}

namespace Hearthstone_Deck_Tracker.Utility.Logging
{
    public static class Log
    {
        public static void Info(string message, [CallerMemberName] string memberName = "") => Write("INFO", message, memberName);

        public static void Error(Exception e, [CallerMemberName] string memberName = "") => Write("ERROR", e.ToString(), memberName);

        /// <summary>
        /// Writes each entry to the console, where the real tracker writes to its log file.
        /// </summary>
        private static void Write(string level, string message, string memberName) => Console.WriteLine($"{DateTime.Now:HH:mm:ss} {level} {memberName}: {message}");
    }
}
