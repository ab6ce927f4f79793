/*
 * Gathers one game's data, namely a GameInfo record, a list of CardInfo entries and an Opponent
 * object, and serializes it with XmlSerializer. GetCardStats renders the object to an XML string.
 * Save sorts CardsPlayed and writes that XML to a stats file under the host's data folder.
 * SendCardStats reuses GetCardStats, reads the XML back into a fresh GameStats and posts it as
 * JSON through JavaScriptSerializer, so only members that survive the XML round trip reach the
 * payload. Each method logs exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Linq;
using System.Net;
using System.Text;
using HDT.Plugins.DataReaper.Logging;
using Hearthstone_Deck_Tracker;

#pragma warning disable 1591

namespace HDT.Plugins.DataReaper
{
    public class GameStats
    {
        /// <summary>
        /// These are public fields rather than properties, and XmlSerializer includes them as well.
        /// </summary>
        public GameInfo GameInfo = new GameInfo();
        public List<CardInfo> CardsPlayed = new List<CardInfo>();
        public Opponent OpponentInfo = new Opponent();
        public string Version { get; set; }

        private static readonly string StatsDirectory = Path.Combine(Config.AppDataPath, "DataReaper");
        private static readonly string StatsPath = Path.Combine(StatsDirectory, "DataReaperStats.xml");

        public string GetCardStats()
        {
            try
            {
                var x = new XmlSerializer(typeof(GameStats));
                using (var sw = new StringWriter())
                {
                    x.Serialize(sw, this);
                    return sw.ToString();
                }
            }
            catch (Exception e)
            {
                DataReaperLog.Error(e);
                // An empty string marks failure, and SendCardStats checks for it before uploading.
                return "";
            }
        }

        public void Save()
        {
            try
            {
                // sort CardsPlayed for more readable XML
                CardsPlayed = CardsPlayed.OrderBy(x => x.Turn).ThenBy(x => x.ActivePlayer).ToList();
                // Sorting replaces CardsPlayed with a new list, so the object keeps the new order
                // after Save. With entries at Turn 2 and Turn 1, the Turn 1 entry comes first;
                // entries with equal turns are ordered by ActivePlayer as strings.
                if (!Directory.Exists(StatsDirectory))
                    Directory.CreateDirectory(StatsDirectory);
                var x = new XmlSerializer(typeof(GameStats));
                // Opening the path this way overwrites the file, so it only ever holds the most
                // recently saved game.
                using (var sw = new StreamWriter(StatsPath))
                {
                    x.Serialize(sw, this);
                }
            }
            catch (Exception e)
            {
                DataReaperLog.Error(e);
            }
        }

        /// <summary>
        /// Returns the server's response body, or null when GetCardStats produced nothing or any
        /// step of the upload threw.
        /// </summary>
        internal async Task<string> SendCardStats()
        {
            try
            {
                DataReaperLog.Info("Uploading Game to datareaper.rentenex.com ...", "sendRequest");
                const string url = "http://datareaper.rentenex.com/game";
                string postData = GetCardStats();

                if (postData != "")
                {
                    var serializer = new XmlSerializer(typeof(GameStats));
                    var stringReader = new StringReader(postData);
                    var deserializedData = (GameStats)serializer.Deserialize(stringReader);
                    var javaScriptSerializer = new JavaScriptSerializer();
                    var payload = javaScriptSerializer.Serialize(deserializedData);
                    var response = string.Empty;
                    using (var client = new WebClient())
                    {
                        // Both headers declare JSON, matching the JavaScriptSerializer payload.
                        client.Headers[HttpRequestHeader.Accept] = "application/json";
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        var uri = new Uri(url);
                        // UploadDataTaskAsync posts the UTF-8 bytes, and the reply bytes are
                        // decoded as UTF-8 as well.
                        response = Encoding.UTF8.GetString(await client.UploadDataTaskAsync(uri, Encoding.UTF8.GetBytes(payload)));
                    }
                    return response;
                }
                // Reached only when GetCardStats returned the empty string after its own failure.
                return null;
            }
            catch (Exception ex)
            {
                DataReaperLog.Error(ex);
                return null;
            }
        }
    }

}
