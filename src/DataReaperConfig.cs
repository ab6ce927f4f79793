/*
 * Stores a small settings record as XML in a DataReaper folder under the host's
 * Config.AppDataPath. Load builds a user key from the physical address of the first network
 * interface that is up, reading that hex string two digits per byte and Base64-encoding the bytes.
 * It then either deserializes the stored file or returns defaults with version "1" and both
 * timestamps set to now, and on an exception it logs and returns the same defaults. Every config
 * that Load returns carries this fresh key, whatever was stored. Save creates the folder if needed
 * and writes the whole object back.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Linq;
using System.Xml.Serialization;
using HDT.Plugins.DataReaper.Logging;
using Hearthstone_Deck_Tracker;

#pragma warning disable 1591

namespace HDT.Plugins.DataReaper
{
    public class DataReaperConfig
    {
        private static string configDirectory = Path.Combine(Config.AppDataPath, "DataReaper");
        private static string configPath = Path.Combine(configDirectory, "DataReaperConfig.xml");

        public string currentVersion { get; set; }
        public DateTime lastCheck { get; set; }
        public DateTime lastUpload { get; set; }
        public string userKey { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor, because it creates the object first
        /// and then fills the public properties.
        /// </summary>
        public DataReaperConfig() { }
        public DataReaperConfig(string version, DateTime check, DateTime upload, string user = "")
        {
            currentVersion = version;
            lastCheck = check;
            lastUpload = upload;
            userKey = user;
        }

        public static DataReaperConfig Load()
        {
            //make user identification from MAC address
            var userAddr = (from nic in NetworkInterface.GetAllNetworkInterfaces() where nic.OperationalStatus == OperationalStatus.Up select nic.GetPhysicalAddress().ToString()).FirstOrDefault();

            // Integer division drops a trailing odd digit. For example, "00AB" gives two bytes,
            // 0x00 and 0xAB, each parsed in base 16.
            var bytes = Enumerable.Range(0, userAddr.Length / 2).Select(i => Convert.ToByte(userAddr.Substring(i * 2, 2), 16)).ToArray();

            userAddr = Convert.ToBase64String(bytes);

            try
            {
                if (File.Exists(configPath))
                {
                    var x = new XmlSerializer(typeof(DataReaperConfig));
                    using (var sr = new StreamReader(configPath))
                    {
                        var dataReaperConfig = (DataReaperConfig)x.Deserialize(sr);
                        //ensure userKey is identifiable
                        dataReaperConfig.userKey = userAddr;
                        return dataReaperConfig;
                    }
                }
                else
                {
                    // With no file yet, the defaults are only returned here, not written; nothing
                    // reaches disk until Save is called.
                    return new DataReaperConfig("1", DateTime.Now, DateTime.Now, userAddr);
                }
            }
            catch (Exception e)
            {
                DataReaperLog.Error(e);
                return new DataReaperConfig("1", DateTime.Now, DateTime.Now, userAddr);
            }           
        }

        public void Save()
        {
            try
            {
                if (!Directory.Exists(configDirectory))
                    Directory.CreateDirectory(configDirectory);
                var x = new XmlSerializer(typeof(DataReaperConfig));
                // StreamWriter with only a path overwrites any existing file, so each Save
                // replaces the previous settings entirely.
                using (var sw = new StreamWriter(configPath))
                {
                    x.Serialize(sw, this);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so a caller cannot tell whether the write
                // succeeded.
                DataReaperLog.Error(e);
            }
        }
    }
}
