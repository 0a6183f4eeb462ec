using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using ValdeFen.GameBoost;
using Xunit;

// The services played through the host's own scene: ads, GameBoost, in-game messages and analytics.
public class HostServicesTests : IDisposable
{
    const string T = "table/portrait_screen/";
    static readonly string Data = Path.Combine(Path.GetTempPath(), "gin-host-services-tests");

    public HostServicesTests()
    {
        if (Directory.Exists(Data))
            Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
    }

    public void Dispose() { Engine.Reset(); }

    // What the lines print, with the game's log (standard output) while they run; "launch" starts the app.
    static string Do(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            foreach (string line in lines)
                if (line == "launch")
                    Launch();
                else
                    log.Write(Host.Run(line));
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    // The app started anew on the same data: a new process, so the GameBoost plug-in is made again.
    static void Launch()
    {
        typeof(GameBoostPlugin).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = Data;
        Scene.Build();
    }

    // The lines of look for what was drawn through GUI in the last frame.
    static string[] Gui() { return Host.Look().Split('\n').Where(line => line.StartsWith("gui ")).ToArray(); }

    static string Line(string path) { return Regex.Match(Host.Look(), "^\\w+ " + T + path + ": (.*)$", RegexOptions.Multiline).Groups[1].Value; }

    const string Ready = "TAP THE DECK OR PRESS DEAL TO START THE GAME";

    // Deals a hand the player knocks on, knocks and waits for the results; then taps NEXT ROUND and
    // runs frames until the next round asks for a deal. Returns the log of the round and of the
    // frames until then.
    static string RoundAndNext()
    {
        HostTests.Deal(HostTests.Knocks, HostTests.Loses, "TC", "AD");
        string log = Do("tap " + T + "deck", "wait 2", "tap " + T + "player_knock_button", "wait 8");
        Assert.Equal("shown", Line("round_score_popup"));
        log += "results\n" + Do("tap " + T + "round_score_popup/popup/resume_button");
        for (int frame = 0; frame < 30 && Line("message") != Ready; frame++)
            log += Do("wait 0.034"); // one frame
        Assert.Equal(Ready, Line("message"));
        Do("wait 3");
        return log;
    }

    [Fact]
    public void AdsShowABannerAtStartAndAnInterstitialOnlyAfterTheFirstLaunchAndTheCooldownWhichTheResultsWaitFor()
    {
        Application.persistentDataPath = Data;
        PlayerPrefs.SetInt(AdManager.ADS_COOLDOWN_SECONDS_KEY, 2);
        PlayerPrefs.Save();
        string log = Do("launch", "wait 1");
        Assert.Contains("Ads stand-in: showing banner", log);
        Assert.DoesNotContain("showing interstitial", log);

        // The knock hides the banner; the next round brings it back after the interstitial closes.
        log = RoundAndNext();
        Assert.Matches("hiding banner(.|\n)*results(.|\n)*showing banner", log);
        Assert.Matches("results(.|\n)*showing interstitial(.|\n)*closed interstitial", log);
        Assert.DoesNotContain("showing interstitial", RoundAndNext());
        System.Threading.Thread.Sleep(3000);
        Assert.Contains("closed interstitial", RoundAndNext());

        PlayerPrefs.SetInt("AdsEnabled", 0);
        PlayerPrefs.Save();
        log = Do("launch", "wait 1") + RoundAndNext();
        Assert.DoesNotContain("Ads stand-in: showing", log);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GameBoostBeginsInTheDataFolderOffersANewerVersionSetsTheAdsCooldownPumpsEachFrameAndEndsWhenDisabled()
    {
        File.WriteAllText(Path.Combine(Data, "gameboost-server.txt"),
                          "installed_version=1.0\nbest_version=1.1\nupdate_url=http://update.example/gin\nconfig.sc-ad-config={\"ads_frequency\":\"60\"}\n");
        Assert.Contains("Adscooldown seconds set to: 60", Do("launch"));
        Assert.Equal(60, PlayerPrefs.GetInt(AdManager.ADS_COOLDOWN_SECONDS_KEY));
        Assert.Equal("UPDATE", Line("message_popup/popup/confirmation_title"));
        Do("wait 1", "tap " + T + "message_popup/popup/accept_button", "wait 1");
        Assert.Equal(new[] { "http://update.example/gin" }, Application.openedURLs);
        Assert.Equal("", Line("message_popup"));

        GameBoostSession.GameBoost_Test_QueueMessage("OnSecureConfigsFound:{\"fromNetwork\":1,\"values\":{\"sc-ad-config\":\"{\\\"ads_frequency\\\":\\\"30\\\"}\"}}");
        Assert.Contains("Adscooldown seconds set to: 30", Do("wait 0.034"));
        // A config of more keys, its number unquoted.
        GameBoostSession.GameBoost_Test_QueueMessage("OnSecureConfigsFound:{\"fromNetwork\":1,\"values\":{\"sc-ad-config\":\"{\\\"ads_frequency\\\":45,\\\"reward\\\":\\\"gems\\\"}\"}}");
        Assert.Contains("Adscooldown seconds set to: 45", Do("wait 0.034"));

        Host.Find("services/gameboost").GetComponent<GameBoostController>().enabled = false;
        Assert.Equal("Not begun", Assert.Throws<InvalidOperationException>(() => GameBoostPlugin.Instance.NetworkRefresh()).Message);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnInGameMessageLoadsItsImageFadesInGivesItsActionOnATapThenFadesOutAndCloses()
    {
        File.WriteAllBytes(Path.Combine(Data, "offer.png"), new Texture2D(300, 201).EncodeToPNG());
        File.WriteAllText(Path.Combine(Data, "gameboost-server.txt"), "igm.level_up=offer.png|300|201|80000000|show_shop|gems\n" +
                          "igm.lost=missing.png|300|201|80000000|none|none\n");
        Do("launch");
        InGameMessageHelper messages = Host.Find("managers/in_game_messages").GetComponent<InGameMessageHelper>();
        List<string> seen = new List<string>();
        messages.MessageDisplayed += () => seen.Add("displayed");
        messages.ActionSelected += (action, data) => seen.Add(action + " " + data);
        messages.MessageClosed += () => seen.Add("closed");

        // The game raises no events of its own; the test plays the app's part. An image that fails
        // to load closes its message, and the next message loads its own.
        messages.NotifyEventOccurred("lost");
        Do("wait 0.1");
        Assert.Equal(new[] { "displayed", "closed" }, seen);
        seen.Clear();
        messages.NotifyEventOccurred("level_up");
        Do("wait 0.5");
        Assert.Contains("file://" + Path.Combine(Data, "offer.png"), WWW.requestedURLs);
        Assert.Equal(new[] { "gui 720x1280 at 0,0 alpha 0.50", "gui 300x201 at 210,539 alpha 0.50" }, Gui());
        Do("wait 1");
        Assert.Equal(new[] { "gui 720x1280 at 0,0 alpha 1.00", "gui 300x201 at 210,539 alpha 1.00" }, Gui());

        // Screen y starts at the bottom: the image drawn from row 539 down has its top row at y 740
        // (taps at its right, clear of the table's buttons and deck).
        Input.Tap(new Vector2(500, 539));
        Do("wait 0.1");
        Assert.Equal(new[] { "displayed" }, seen);
        // A held touch acts once, as it is lifted.
        Input.SetTouches(new Touch(0, new Vector2(500, 740), TouchPhase.Began));
        Do("wait 0.1");
        Assert.Equal(new[] { "displayed" }, seen);
        Input.SetTouches(new Touch(0, new Vector2(500, 740), TouchPhase.Ended));
        Do("wait 0.5");
        Assert.Equal(new[] { "displayed", "show_shop gems" }, seen);
        Assert.Equal(new[] { "gui 720x1280 at 0,0 alpha 0.53", "gui 300x201 at 210,539 alpha 0.53" }, Gui());
        Do("wait 1");
        Assert.Empty(Gui());
        Assert.Equal(new[] { "displayed", "show_shop gems", "closed" }, seen);
        Assert.False(messages.IsShowingMessage());
        Assert.Empty(Engine.Exceptions);
    }

    // The session start that the last request sent, for the given visitor and launch count; returns its session id.
    static string SessionStart(string visitor, int count)
    {
        Match m = Regex.Match(WWW.requestedURLs.Last(), "^http://analytics\\.example/DataTracker\\.aspx\\?app=&partner=&vid=" + visitor +
                              "&sid=([0-9a-f-]{36})&ver=1\\.0\\.0&uid=&res=720x1280&category=GameSession&action=Start&m\\.sessioncount=" + count + "&d\\.os=gp$");
        Assert.True(m.Success, WWW.requestedURLs.Last());
        return m.Groups[1].Value;
    }

    [Fact]
    public void AnalyticsKeepsTheVisitorCountsLaunchesAndStartsASessionAtEachLaunchAndAfterALongPause()
    {
        Do("launch");
        string visitor = PlayerPrefs.GetString("wt_vid");
        Assert.Matches("^[0-9a-f-]{36}$", visitor);
        string first = SessionStart(visitor, 1);
        Do("launch");
        Assert.Single(WWW.requestedURLs);
        string second = SessionStart(visitor, 2);
        Assert.NotEqual(first, second);

        Do("pause", "wait 5", "resume");
        Assert.Single(WWW.requestedURLs);
        // Every pause is long from now on.
        WTAManager.Instance.sessionLengthMinutes = 0;
        Do("pause", "resume");
        Assert.Equal(2, WWW.requestedURLs.Count);
        Assert.NotEqual(second, SessionStart(visitor, 3));
        Assert.Equal(3, PlayerPrefs.GetInt(WTAManager.SessionCountKey));
        Assert.Empty(Engine.Exceptions);
    }
}
