using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using HDT.Plugins.DataReaper;
using Hearthstone_Deck_Tracker;
using Xunit;

public class DataReaperTests
{
    static DataReaperTests()
    {
        // Config.AppDataPath lies under $XDG_CONFIG_HOME under Mono.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
    }

    static string Folder => Path.Combine(Config.AppDataPath, "DataReaper");

    [Fact]
    public void ConfigKeepsItsValuesAndTakesTheUserKeyFromThisMachine()
    {
        // The first load gives the key this machine produces; the saved key "someone else" is
        // expected to be ignored, while the version and both times survive the round trip.
        var machineKey = DataReaperConfig.Load().userKey;
        var check = new DateTime(2026, 1, 2, 3, 4, 5);
        new DataReaperConfig("7", check, check.AddDays(1), "someone else").Save();
        var loaded = DataReaperConfig.Load();
        Assert.Equal(("7", check, check.AddDays(1), machineKey), (loaded.currentVersion, loaded.lastCheck, loaded.lastUpload, loaded.userKey));
    }

    [Fact]
    public void UnreadableConfigGivesTheDefaults()
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, "DataReaperConfig.xml"), "not xml");
        // A file that won't parse must not throw; the default version is expected to be "1".
        Assert.Equal("1", DataReaperConfig.Load().currentVersion);
    }

    [Fact]
    public void PluginSavesAndUploadsEachGameAndKeepsItWhenTheUploadFails()
    {
        var before = new DateTime(2000, 1, 1);
        new DataReaperConfig("3", before, before).Save();
        new DataReaperPlugin().OnLoad();
        var server = new Server();
        server.Answer.Set();
        var game = new[] { "play 2 Player A 2 Alpha", "play 1 Player B 1 Bravo", "play 1 Opponent C 3 Charlie", "GameId g1", "Result Win", "LegendRank 9" };
        // Plays go A, B, C on turns 2, 1, 1. The saved file is expected to list them C B A, while
        // PlayerCards keeps the event order A B. Result Win with LegendRank 9 should give
        // PlayerWin true, OpponentWin false and HasLegendRank true.
        Host.Play(game);

        // Read without waiting because the plug-in saves before its first await, inside the end
        // event.
        var stats = ReadStats();
        Assert.Equal("C B A", string.Join(" ", stats.CardsPlayed.Select(c => c.CardId)));
        Assert.Equal((1, "Bravo", 1, "Player"), (stats.CardsPlayed[1].Turn, stats.CardsPlayed[1].CardName, stats.CardsPlayed[1].Mana, stats.CardsPlayed[1].ActivePlayer));
        var info = stats.GameInfo;
        Assert.Equal(("g1", true, false, true, 9, "A B", "C", "3"), (info.GameId, info.PlayerWin, info.OpponentWin, info.HasLegendRank, info.PlayerLegendRank, string.Join(" ", info.PlayerCards), string.Join(" ", info.OpponentCards), stats.Version));
        Assert.Equal(DataReaperConfig.Load().userKey, info.UserKey);
        WaitFor(() => server.Body != null);
        Assert.Contains("\"GameId\":\"g1\"", server.Body);
        Assert.Contains("\"CardName\":\"Charlie\"", server.Body);
        // lastUpload changes only after the answer arrives, so it is polled.
        WaitFor(() => DataReaperConfig.Load().lastUpload != before);

        var uploaded = DataReaperConfig.Load().lastUpload;
        File.Delete(Path.Combine(Folder, "DataReaperStats.xml"));
        // A proxy on a port nothing listens on makes the second upload fail.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
        var log = new StringWriter();
        // Captures the host log, where the failure shows only as an ERROR line; Synchronized
        // because the upload's continuation may write from another thread.
        Console.SetOut(TextWriter.Synchronized(log));
        Host.Play(game);
        Assert.Equal("g1", ReadStats().GameInfo.GameId);
        WaitFor(() => log.ToString().Contains("ERROR"));
        Thread.Sleep(500);
        Assert.Equal(uploaded, DataReaperConfig.Load().lastUpload);
    }

    [Fact]
    public async Task SendCardStatsAwaitsTheUploadAndReturnsTheAnswer()
    {
        var server = new Server();
        var upload = new GameStats().SendCardStats();
        // Still pending while the server holds its reply, which shows that SendCardStats waits for
        // the answer.
        Assert.False(upload.IsCompleted);
        server.Answer.Set();
        Assert.Equal("saved", await upload);
    }

    static GameStats ReadStats()
    {
        using (var reader = File.OpenText(Path.Combine(Folder, "DataReaperStats.xml")))
            return (GameStats)new XmlSerializer(typeof(GameStats)).Deserialize(reader);
    }

    static void WaitFor(Func<bool> condition)
    {
        // Polls up to 100 times at 100 ms, about ten seconds, then asserts once more so that a
        // timeout fails the test.
        for (var i = 0; i < 100 && !condition(); i++)
            Thread.Sleep(100);
        Assert.True(condition());
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The upload server, reached through the default proxy: it takes one request and answers "saved" once Answer is set.
    class Server
    {
        public readonly ManualResetEventSlim Answer = new ManualResetEventSlim();
        public volatile string Body;

        public Server()
        {
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://*:{port}/");
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            // Body is stored before waiting, so a test can check it while the reply is held back;
            // after five seconds the reply goes out even if Answer was never set.
            Task.Run(() =>
            {
                var context = listener.GetContext();
                Body = new StreamReader(context.Request.InputStream).ReadToEnd();
                Answer.Wait(5000);
                context.Response.Close(Encoding.UTF8.GetBytes("saved"), true);
            });
        }
    }
}
