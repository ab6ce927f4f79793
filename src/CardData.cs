/*
 * Holds a card id paired with a count, as a plain data record.
 */
using System;

#pragma warning disable 1591

namespace HDT.Plugins.DataReaper
{
    public class CardData
    {
        public string CardId { get; set; }

        public Int32 Count { get; set; }
    }
}
