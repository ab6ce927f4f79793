/*
 * Records each card play of a game and, when the game ends, adds the host's facts about it, saves
 * the record and uploads it. OnLoad hooks four host events, so the start event must come first to
 * create the record that the play and end handlers write into. The config loaded there supplies
 * the user key and version, and keeps the time of the last upload that got an answer.
 */
using System;
using System.Linq;
using Hearthstone_Deck_Tracker;
using Hearthstone_Deck_Tracker.API;
using Hearthstone_Deck_Tracker.Hearthstone;
using Hearthstone_Deck_Tracker.Plugins;
using Hearthstone_Deck_Tracker.Stats;

#pragma warning disable 1591

namespace HDT.Plugins.DataReaper
{
    public class DataReaperPlugin : IPlugin
    {
        private DataReaperConfig config;
        /// <summary>
        /// Null until the first game start, and replaced at each one.
        /// </summary>
        private GameStats game;

        public string Name => "DataReaper";
        public string Description => "Records the cards played and the facts of each game, saves them and uploads them.";
        public string ButtonText => "";
        public string Author => "DataReaper";
        public Version Version => new Version(1, 0);

        public void OnLoad()
        {
            config = DataReaperConfig.Load();
            GameEvents.OnGameStart.Add(() => game = new GameStats());
            GameEvents.OnPlayerPlay.Add(card => Played(card, "Player"));
            GameEvents.OnOpponentPlay.Add(card => Played(card, "Opponent"));
            GameEvents.OnGameEnd.Add(GameEnded);
        }

        private void Played(Card card, string player)
        {
            // The turn is read from the host at the moment of the play; the label must match the
            // filters in GameEnded.
            game.CardsPlayed.Add(new CardInfo { CardId = card.Id, CardName = card.Name, Turn = Core.Game.GetTurnNumber(), Mana = card.Cost, ActivePlayer = player });
        }

        private async void GameEnded()
        {
            // Both win flags are false on a draw or when there is no result; LegendRank 9 gives
            // HasLegendRank true, and 0 gives false.
            var stats = Core.Game.CurrentGameStats;
            game.GameInfo = new GameInfo
            {
                UserKey = config.userKey,
                GameId = stats.GameId,
                GameFormat = stats.Format,
                GameMode = stats.GameMode,
                Region = stats.Region,
                RankedSeasonId = stats.RankedSeasonId,
                PlayerClass = stats.PlayerHero,
                PlayerRank = stats.Rank,
                PlayerLegendRank = stats.LegendRank,
                PlayerWin = stats.Result == GameResult.Win,
                OpponentRank = stats.OpponentRank,
                OpponentClass = stats.OpponentHero,
                OpponentLegendRank = stats.OpponentLegendRank,
                OpponentCoin = stats.OpponentCoin,
                OpponentWin = stats.Result == GameResult.Loss,
                PlayerCards = game.CardsPlayed.Where(c => c.ActivePlayer == "Player").Select(c => c.CardId).ToList(),
                OpponentCards = game.CardsPlayed.Where(c => c.ActivePlayer == "Opponent").Select(c => c.CardId).ToList(),
                Duration = stats.Duration,
                FriendlyPlayerId = stats.FriendlyPlayerId,
                HasLegendRank = stats.LegendRank > 0,
                OpponentName = stats.OpponentName,
                PlayerName = stats.PlayerName,
                Turns = stats.Turns,
                Time = stats.StartTime,
                ReplayUrl = stats.ReplayUrl,
                PlayerDeck = stats.PlayerDeck
            };
            game.Version = config.currentVersion;
            // Saving happens before the first await, so the record is on disk by the time the
            // host's end event returns.
            game.Save();
            // A null answer leaves lastUpload as it was, while the saved record stays.
            if (await game.SendCardStats() != null)
            {
                config.lastUpload = DateTime.Now;
                config.Save();
            }
        }

        public void OnUnload()
        {
        }

        public void OnButtonPress()
        {
        }

        public void OnUpdate()
        {
        }
    }
}
