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
