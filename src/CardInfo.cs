/*
 * Holds one card's record within a game as a set of settable properties. The constructor gives
 * every string an empty value, every int -1 and both flags false, so a field that is never
 * assigned reads as -1 or empty rather than 0 or null.
 */
#pragma warning disable 1591

namespace HDT.Plugins.DataReaper
{
    public class CardInfo
    {
        public string CardId { get; set; }
        public string CardName { get; set; }
        /// <summary>
        /// GameStats.Save orders CardsPlayed by this value, so an entry left at the default -1
        /// sorts before turn 0 and later turns.
        /// </summary>
        public int Turn { get; set; }
        public int TurnDrawn { get; set; }
        public int TurnToGraveyard { get; set; }
        public bool Mulligan { get; set; }
        public int Mana { get; set; }
        public int ManaOverload { get; set; }
        public bool IsCreated { get; set; }
        public string CreatedBy { get; set; }
        public string ActivePlayer { get; set; }

        public CardInfo()
        {
            CardId = "";
            CardName = "";
            Turn = -1;
            TurnDrawn = -1;
            TurnToGraveyard = -1;
            Mulligan = false;
            Mana = -1;
            ManaOverload = -1;
            IsCreated = false;
            CreatedBy = "";
            ActivePlayer = "";
        }
    }
}
