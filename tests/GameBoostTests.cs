/*
 * Drives GameBoostPluginCSharp against the GameBoost native library through its public calls. Each
 * test opens a GameBoostSession in a fresh temporary directory, optionally seeded with a
 * gameboost-server.txt whose key=value lines supply app versions, secure configs, vault values and
 * in-game messages. The session routes the plugin's static logger into a RecordingLogger. A test
 * subscribes to CallbackHandler events first, then calls the plugin or queues raw messages with
 * GameBoost_Test_QueueMessage, and pumps CallbackHandler.Update to deliver what is pending;
 * BeginSession delivers its initial version and config answers itself. JsonSecureConfig is checked
 * on its own with handwritten callback payloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ValdeFen.GameBoost;
using Xunit;

// The native library keeps one session for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Captures every line the plugin logs, prefixed by its level, so tests can assert on exact
/// messages and their order.
/// </summary>
public class RecordingLogger : Logger
{
    /// <summary>
    /// Lines are appended in call order and never trimmed; tests call Clear to drop lines from
    /// setup such as BeginSession.
    /// </summary>
    public List<string> Lines = new List<string>();
    public void Log(string Message) { Lines.Add("log: " + Message); }
    public void LogWarning(string Message) { Lines.Add("warning: " + Message); }
    public void LogError(string Message) { Lines.Add("error: " + Message); }
}

/// <summary>
/// A GameBoost session in a fresh directory, through GameBoostPluginCSharp and the native stand-in.
/// </summary>
public class GameBoostSession : IDisposable
{
    /// <summary>
    /// Pushes a raw callback message of the form "Name:payload" into the library's queue; a later
    /// CallbackHandler.Update delivers it, as does EndSession while the session still lives.
    /// </summary>
    [DllImport("GameBoost")]
    public static extern int GameBoost_Test_QueueMessage(string message);

    public RecordingLogger Logger = new RecordingLogger();
    public GameBoostPluginCSharp Plugin = new GameBoostPluginCSharp();
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each session gets its own directory
    /// under the temp path and files from another test never mix in.
    /// </summary>
    public string Directory = Path.Combine(Path.GetTempPath(), "gameboost-" + Guid.NewGuid().ToString("N"));

    public GameBoostSession(string serverFile = null)
    {
        // Qualified because the Directory field hides the System.IO type inside this class.
        System.IO.Directory.CreateDirectory(Directory);
        // The text becomes gameboost-server.txt, the key=value lines the library reads at
        // BeginSession for versions, configs, vault values and in-game messages.
        if (serverFile != null)
            File.WriteAllText(Path.Combine(Directory, "gameboost-server.txt"), serverFile);
        // The logger is static, so it is swapped in here and restored in Dispose; it must be set
        // before Begin to catch the session's first lines.
        GameBoostPluginCSharp.logger = Logger;
        // At Warning level, information lines such as "Session begun" are not logged; tests that
        // assert on them raise the level to Information first.
        Plugin.Devel_SetLogLevel((int)GameBoostPluginCSharp.EGameBoostNativeLogLevel.KGameBoostNativeLogLevelWarning);
    }

    /// <summary>
    /// Returns the session itself so a test can write new GameBoostSession(...).Begin() in a using
    /// statement.
    /// </summary>
    public GameBoostSession Begin()
    {
        Plugin.BeginSession(Directory, "YOUR_CLIENT_KEY", "", 0);
        return this;
    }

    public void Dispose()
    {
        // EndSession throws InvalidOperationException when no session is running, which happens
        // when the test never began one or already ended it.
        try { Plugin.EndSession(); } catch (InvalidOperationException) { }
        GameBoostPluginCSharp.logger = new LoggerCSharp();
        // The recursive delete also removes the server file and anything the library wrote there.
        System.IO.Directory.Delete(Directory, true);
    }
}

public class GameBoostSessionTests
{
    [Fact]
    public void BeginsAndEndsASessionInADirectory()
    {
        using (GameBoostSession session = new GameBoostSession())
        {
            session.Plugin.Devel_SetLogLevel((int)GameBoostPluginCSharp.EGameBoostNativeLogLevel.KGameBoostNativeLogLevelInformation);
            session.Begin();
            // At Information level BeginSession logs the directory and client key it was given.
            Assert.Contains("log: Session begun in " + session.Directory + " for YOUR_CLIENT_KEY", session.Logger.Lines);
            // A second BeginSession while one is running is refused.
            Assert.Throws<InvalidOperationException>(() => session.Begin());
            // A callback still pending at the end reaches its handler while the session lives.
            session.Plugin.CallbackHandler.AdvertisingIDFoundEvent += id => session.Plugin.NetworkRefresh();
            GameBoostSession.GameBoost_Test_QueueMessage("OnAdvertisingIDFound:ab");
            // The handler calls NetworkRefresh, which throws once the session is over, so this
            // passes only if EndSession delivers pending messages before closing.
            session.Plugin.EndSession();
            Assert.Contains("log: Session ended", session.Logger.Lines);
        }
    }

    [Fact]
    public void AnUnwritableDirectoryIsLoggedAndRaised()
    {
        using (GameBoostSession session = new GameBoostSession())
        {
            // A regular file placed where a directory should be makes file/sub impossible to
            // create, since no directory can exist beneath a file.
            string file = Path.Combine(session.Directory, "file");
            File.WriteAllText(file, "");
            string path = Path.Combine(file, "sub");
            // The failure is both thrown as IOException and logged as two error lines naming the
            // path and the method to check.
            IOException e = Assert.Throws<IOException>(() => session.Plugin.BeginSession(path, "key", "", 0));
            Assert.Equal("File access error", e.Message);
            Assert.Equal(new[] { "error: Could not write to path " + path,
                                 "error: Please check the directory you are providing to GameBoostPlugin.Instance.BeginSession." },
                         session.Logger.Lines.FindAll(line => line.StartsWith("error:")));
        }
    }

    [Fact]
    public void CallsBeforeBeginSessionGetNotBegun()
    {
        using (GameBoostSession session = new GameBoostSession())
        {
            // Session calls made before BeginSession fail with InvalidOperationException carrying
            // "Not begun".
            Assert.Equal("Not begun", Assert.Throws<InvalidOperationException>(() => session.Plugin.NetworkRefresh()).Message);
            Assert.Throws<InvalidOperationException>(() => session.Plugin.AsyncPRSAuthAnonymously("ns"));
            Assert.Throws<InvalidOperationException>(() => session.Plugin.EndSession());
        }
    }
}

public class GameBoostCallbackTests
{
    [Fact]
    public void QueuedMessagesReachTheirHandlersInOrderAndBadOnesAreSkipped()
    {
        using (GameBoostSession session = new GameBoostSession().Begin())
        {
            List<string> seen = new List<string>();
            session.Plugin.CallbackHandler.AdvertisingIDFoundEvent += id => seen.Add("ad " + id);
            session.Plugin.CallbackHandler.VaultBlobSetEvent += key => seen.Add("blob " + key);
            // The payload is everything after the first colon, so the id keeps its own colon and
            // arrives as "ab:cd".
            GameBoostSession.GameBoost_Test_QueueMessage("OnAdvertisingIDFound:ab:cd");
            // A message with no colon is logged as malformed and dropped; Update goes on with the
            // next one.
            GameBoostSession.GameBoost_Test_QueueMessage("no separator");
            // An unknown callback name is logged and skipped.
            GameBoostSession.GameBoost_Test_QueueMessage("OnNoSuchCallback:{}");
            // JSON payloads are parsed for the handler, which receives only the key field.
            GameBoostSession.GameBoost_Test_QueueMessage("OnVaultBlobSet:{\"key\":\"k\"}");
            session.Plugin.CallbackHandler.Update();
            // Only the two valid messages arrive, in the order they were queued.
            Assert.Equal(new[] { "ad ab:cd", "blob k" }, seen);
            Assert.Contains("error: Malformed callback information: no separator", session.Logger.Lines);
            Assert.Contains("error: Cannot find callback method: OnNoSuchCallback", session.Logger.Lines);
        }
    }

    [Fact]
    public void NativeLogLinesAreRoutedByPriority()
    {
        using (GameBoostSession session = new GameBoostSession().Begin())
        {
            // Drops the lines BeginSession logged, so only the forwarded native lines are
            // compared.
            session.Logger.Lines.Clear();
            // Each message carries a priority; as asserted below, 2 becomes an error, 5 a warning
            // and 7 a plain log line.
            foreach (int priority in new[] { 2, 5, 7 })
                GameBoostSession.GameBoost_Test_QueueMessage("OnNativeLog:{\"text\":\"p" + priority + "\",\"priority\":" + priority + "}");
            session.Plugin.CallbackHandler.Update();
            Assert.Equal(new[] { "error: p2", "warning: p5", "log: p7" }, session.Logger.Lines);
        }
    }
}

public class GameBoostServerDataTests
{
    /// <summary>
    /// Records what the server-data events report; it is constructed before Begin so the answers
    /// BeginSession gives are caught.
    /// </summary>
    class Answers
    {
        public List<string> Found = new List<string>();
        public Dictionary<string, string> Configs;
        public List<int> Errors = new List<int>();

        public Answers(GameBoostPluginCSharp plugin)
        {
            GameBoostCallbackHandler handler = plugin.CallbackHandler;
            // The fromNetwork flag is ignored; the other five values are joined with spaces, so an
            // empty url and message leave two trailing spaces.
            handler.AppVersionFoundEvent += (fromNetwork, installed, best, comparison, url, message) =>
                Found.Add(installed + " " + best + " " + comparison + " " + url + " " + message);
            // Each batch replaces the whole dictionary rather than merging into it.
            handler.SecureConfigsFoundEvent += (fromNetwork, values) => Configs = values;
            // Both error events feed one list, so tests compare the combined codes in arrival
            // order.
            handler.AppVersionErrorEvent += (fromNetwork, code) => Errors.Add(code);
            handler.SecureConfigErrorEvent += (fromNetwork, code) => Errors.Add(code);
        }
    }

    /// <summary>
    /// Installed 1.0.0 against best 1.1.0 compares as Lesser.
    /// </summary>
    [Theory]
    [InlineData("1.0.0", "1.1.0", "KGameBoostAppVersionLesser")]
    public void TheAppVersionIsComparedWithTheBestVersion(string installed, string best, string comparison)
    {
        // The file lines are joined with \n; url and message pass through unchanged into the found
        // event.
        using (GameBoostSession session = new GameBoostSession("installed_version=" + installed + "\nbest_version=" + best +
                                                               "\nupdate_url=http://update.example/app\nmessage=New cards"))
        {
            Answers answers = new Answers(session.Plugin);
            session.Begin();
            // No Update is needed here, because BeginSession itself delivers the version answer.
            Assert.Equal(new[] { installed + " " + best + " " + comparison + " http://update.example/app New cards" }, answers.Found);
        }
    }

    [Fact]
    public void TheInstalledVersionDefaultsToThePlatformData()
    {
        using (GameBoostSession session = new GameBoostSession("best_version=1.0.0.0"))
        {
            Answers answers = new Answers(session.Plugin);
            session.Begin();
            // The comparison is Same, and with no update_url or message the string ends in two
            // spaces.
            Assert.Equal(new[] { "1.0.0.0 1.0.0.0 KGameBoostAppVersionSame  " }, answers.Found);
        }
    }

    [Fact]
    public void SecureConfigsComeFromTheServerFile()
    {
        // Each config.<name> line becomes an entry named without the "config." prefix, holding the
        // raw text after "=".
        using (GameBoostSession session = new GameBoostSession("config.sc-ad-config={\"ads_frequency\":\"60\"}\nconfig.other={}"))
        {
            Answers answers = new Answers(session.Plugin);
            session.Begin();
            Assert.Equal("{\"ads_frequency\":\"60\"}", answers.Configs["sc-ad-config"]);
            Assert.Equal("{}", answers.Configs["other"]);
            // The configs were found, while the file has no version data, so the one DataAbsent is
            // the app-version error.
            Assert.Equal(new[] { (int)GameBoostPluginCSharp.ResultCode.DataAbsent }, answers.Errors);
        }
    }

    [Fact]
    public void WithoutAServerFileBothAnswerDataAbsentAndNetworkRefreshAsksAgain()
    {
        using (GameBoostSession session = new GameBoostSession())
        {
            Answers answers = new Answers(session.Plugin);
            session.Begin();
            int absent = (int)GameBoostPluginCSharp.ResultCode.DataAbsent;
            // With no server file, both the version and the config answers report DataAbsent, one
            // code each, and a warning names the missing path.
            Assert.Equal(new[] { absent, absent }, answers.Errors);
            Assert.Contains(session.Logger.Lines, line => line.StartsWith("warning: No server data at "));

            // Writing the file after Begin has no effect until NetworkRefresh makes the library
            // read it again; its answers then need an Update.
            File.WriteAllText(Path.Combine(session.Directory, "gameboost-server.txt"), "installed_version=1\nbest_version=2\nconfig.a={\"b\":\"c\"}");
            session.Plugin.NetworkRefresh();
            session.Plugin.CallbackHandler.Update();
            // Installed 1 against best 2 compares as Lesser.
            Assert.Equal(new[] { "1 2 KGameBoostAppVersionLesser  " }, answers.Found);
            Assert.Equal("{\"b\":\"c\"}", answers.Configs["a"]);
        }
    }
}

public class GameBoostPRSTests
{
    [Fact]
    public void EachWayOfSigningInGivesAPlayerAndAToken()
    {
        using (GameBoostSession session = new GameBoostSession().Begin())
        {
            List<KeyValuePair<long, string>> players = new List<KeyValuePair<long, string>>();
            session.Plugin.CallbackHandler.PRSAuthSuccessEvent += (id, token) => players.Add(new KeyValuePair<long, string>(id, token));
            // The four sign-in calls are queued and their successes arrive in call order on the
            // Update below, each with one id and token.
            session.Plugin.AsyncPRSAuthWithUsername("gin", "ann", "secret");
            // A null password is accepted for email sign-in.
            session.Plugin.AsyncPRSAuthWithEmail("gin", "ann@example.com", null);
            session.Plugin.AsyncPRSAuthWithFacebook("gin", "1234", "fb-token");
            session.Plugin.AsyncPRSAuthAnonymously("gin");
            session.Plugin.CallbackHandler.Update();

            Assert.Equal(4, players.Count);
            // GetPRSPlayerId reads the id back out of a token synchronously, and it must match the
            // id reported with that token.
            foreach (KeyValuePair<long, string> player in players)
                Assert.Equal(player.Key, session.Plugin.GetPRSPlayerId(player.Value));

            // players[3] is the anonymous player, since sign-ins report in call order; switching
            // its profile to email auth reports a fifth success.
            session.Plugin.AsyncUpdatePRSProfile("gin", players[3].Value, (int)GameBoostPluginCSharp.PRSPrincipalType.PRS_EMAIL_AUTH, "anon@example.com", "pw");
            session.Plugin.CallbackHandler.Update();
            Assert.Equal(5, players.Count);
        }
    }

    [Fact]
    public void ABadTokenFails()
    {
        using (GameBoostSession session = new GameBoostSession().Begin())
        {
            List<int> errors = new List<int>();
            session.Plugin.CallbackHandler.PRSAuthErrorEvent += (fromNetwork, code) => errors.Add(code);
            // The synchronous call throws a GameBoostException carrying the result code.
            GameBoostPluginCSharp.GameBoostException e = Assert.Throws<GameBoostPluginCSharp.GameBoostException>(() => session.Plugin.GetPRSPlayerId("not-a-token"));
            Assert.Equal(GameBoostPluginCSharp.ResultCode.InvalidAuth, e.ResultCode);
            // The asynchronous call with the same bad token does not throw; the code arrives
            // through PRSAuthErrorEvent on Update.
            session.Plugin.AsyncUpdatePRSProfile("gin", "not-a-token", 3, "ann", "pw");
            session.Plugin.CallbackHandler.Update();
            Assert.Equal(new[] { (int)GameBoostPluginCSharp.ResultCode.InvalidAuth }, errors);
            // An empty username is rejected at the call with ArgumentException.
            Assert.Throws<ArgumentException>(() => session.Plugin.AsyncPRSAuthWithUsername("gin", "", "pw"));
        }
    }
}

public class GameBoostVaultTests
{
    /// <summary>
    /// Signs in anonymously and returns the token, or null if no success arrived; the lambda stays
    /// subscribed afterwards.
    /// </summary>
    static string SignIn(GameBoostSession session)
    {
        string token = null;
        session.Plugin.CallbackHandler.PRSAuthSuccessEvent += (id, t) => token = t;
        session.Plugin.AsyncPRSAuthAnonymously("gin");
        session.Plugin.CallbackHandler.Update();
        return token;
    }

    [Fact]
    public void InventoryValuesAreSetAndDecrementedWithTheirVersions()
    {
        // Each vault.<key> line seeds an inventory value at version 1; digits become a number and
        // other text a string.
        using (GameBoostSession session = new GameBoostSession("vault.coins=100\nvault.title=Rookie").Begin())
        {
            List<string> inventories = new List<string>();
            List<int> errors = new List<int>();
            // Each inventory is flattened to key=value@version, with strings quoted, in the order
            // the values are listed.
            session.Plugin.CallbackHandler.VaultInventoryUpdatedEvent += (fromNetwork, values) =>
                inventories.Add(string.Join(",", Array.ConvertAll(values, v => v.key + "=" + (v.valueLong.HasValue ? v.valueLong.ToString() : "'" + v.valueString + "'") + "@" + v.version)));
            session.Plugin.CallbackHandler.VaultModifyInventoryErrorEvent += (fromNetwork, code) => errors.Add(code);

            // The inventory fetch is the only call here given a token; the set and decrement calls
            // after it carry none.
            session.Plugin.AsyncGetVaultInventory(SignIn(session));
            // Expected version 1 matches, so title becomes Champion at version 2.
            session.Plugin.AsyncSetVaultStringValue("title", "Champion", 1);
            // A new key with no expected version is created at version 1.
            session.Plugin.AsyncSetVaultNumberValue("gems", 5);
            // 100 minus 30 leaves 70 and moves coins from version 1 to version 2.
            session.Plugin.AsyncDecrementVaultValue("coins", 30, 1);
            // The same call again names the stale version 1, so it fails and adds no inventory.
            session.Plugin.AsyncDecrementVaultValue("coins", 30, 1);
            // Decrementing title, a string value, fails as well.
            session.Plugin.AsyncDecrementVaultValue("title", 1);
            session.Plugin.AsyncGetVaultInventory("not-a-token");
            session.Plugin.CallbackHandler.Update();

            // Every successful change reports the whole inventory, so the list shows the state
            // after each step; a new key is listed last.
            Assert.Equal(new[] {
                "coins=100@1,title='Rookie'@1",
                "coins=100@1,title='Champion'@2",
                "coins=100@1,title='Champion'@2,gems=5@1",
                "coins=70@2,title='Champion'@2,gems=5@1" }, inventories);
            // The failing modifications report these two codes, in this order, through
            // VaultModifyInventoryErrorEvent.
            Assert.Equal(new[] { (int)GameBoostPluginCSharp.ResultCode.InvalidArgument, (int)GameBoostPluginCSharp.ResultCode.NoSuchVaultRecord }, errors);
        }
    }

    [Fact]
    public void BlobsAreKeptByKeyAndReceiptsAreRefused()
    {
        using (GameBoostSession session = new GameBoostSession().Begin())
        {
            GameBoostCallbackHandler handler = session.Plugin.CallbackHandler;
            List<string> seen = new List<string>();
            handler.VaultBlobSetEvent += key => seen.Add("set " + key);
            handler.VaultBlobKeysRetrievedEvent += keys => seen.Add("keys " + string.Join(",", keys));
            handler.VaultBlobRetrievedEvent += (key, value, version) => seen.Add("get " + key + "=" + value + "@" + version);
            handler.GetVaultBlobErrorEvent += (fromNetwork, code) => seen.Add("get error " + code);
            handler.SetVaultBlobErrorEvent += (fromNetwork, code) => seen.Add("set error " + code);
            handler.VaultIapReceiptErrorEvent += (fromNetwork, code) => seen.Add("receipt error " + code);
            handler.VaultIapReceiptRedemptionEvent += () => seen.Add("receipt redeemed");

            string token = SignIn(session);
            // A first set with no version creates the save blob at version 1.
            session.Plugin.AsyncSetVaultBlob(token, "save", "{\"round\":3}");
            // Version 1 matches, so round 4 replaces the value and the blob moves to version 2.
            session.Plugin.AsyncSetVaultBlob(token, "save", "{\"round\":4}", 1);
            // Version 1 is now stale, so this set fails with the code asserted below and round 4
            // stays.
            session.Plugin.AsyncSetVaultBlob(token, "save", "{\"round\":5}", 1);
            // Only the save key exists for the signed-in player.
            session.Plugin.AsyncGetVaultBlobKeys(token);
            session.Plugin.AsyncGetVaultBlob(token, "save");
            // A key never set fails with the get-error code asserted below.
            session.Plugin.AsyncGetVaultBlob(token, "missing");
            // The receipt is refused with an error, and the redemption event never fires.
            session.Plugin.AsyncRedeemIAPReceiptWithVault(token, "google", "receipt", "signature");
            handler.Update();

            // All results arrive in call order on the single Update.
            Assert.Equal(new[] { "set save", "set save", "set error 9", "keys save", "get save={\"round\":4}@2", "get error 131073", "receipt error 6" }, seen);
        }
    }
}

public class GameBoostNotificationAndSettingsTests
{
    [Fact]
    public void NotificationTypesAreRegisteredUnregisteredAndSet()
    {
        using (GameBoostSession session = new GameBoostSession().Begin())
        {
            // Information level makes each notification call log the full list of types that
            // results.
            session.Plugin.Devel_SetLogLevel((int)GameBoostPluginCSharp.EGameBoostNativeLogLevel.KGameBoostNativeLogLevelInformation);
            session.Logger.Lines.Clear();
            // Registering adds types, unregistering removes them and SetNotificationTypes replaces
            // the whole set, as the logged lists daily,news then news then bonus,tips show.
            session.Plugin.AsyncRegisterForNotifications(new[] { "daily", "news" });
            session.Plugin.AsyncUnregisterFromNotifications(new[] { "daily" });
            session.Plugin.AsyncSetNotificationTypes(new[] { "bonus", "tips" });
            session.Plugin.CallbackHandler.Update();
            Assert.Equal(new[] { "log: Notification types: daily,news", "log: Notification types: news", "log: Notification types: bonus,tips" }, session.Logger.Lines);
        }
    }

    [Fact]
    public void OverridesAndDevelSettingsAreTaken()
    {
        using (GameBoostSession session = new GameBoostSession().Begin())
        {
            string configFile = Path.Combine(session.Directory, "devel.cfg");
            File.WriteAllText(configFile, "server=local");
            // At Information level each override and devel setting logs one line, in call order,
            // on the Update below.
            session.Plugin.Devel_SetLogLevel((int)GameBoostPluginCSharp.EGameBoostNativeLogLevel.KGameBoostNativeLogLevelInformation);
            session.Logger.Lines.Clear();
            session.Plugin.SetOverrideCountry("JP");
            session.Plugin.SetOverrideLanguage("ja-JP");
            // 32400000 ms is nine hours.
            session.Plugin.SetOverrideTimeZoneMs(32400000);
            // int.MinValue clears the time zone override rather than setting an offset.
            session.Plugin.SetOverrideTimeZoneMs(int.MinValue);
            // This flag logs as 0x80.
            session.Plugin.Devel_SetFlags((int)GameBoostPluginCSharp.EGameBoostDevelFlags.KGameBoostDevelFlagIgnoreFileHash);
            session.Plugin.Devel_LoadConfigString("channel=beta");
            // A config file is read and its content logged as a config string would be.
            session.Plugin.Devel_LoadConfigFile(configFile);
            session.Plugin.CallbackHandler.Update();
            Assert.Equal(new[] { "log: Country: JP", "log: Language: ja-JP", "log: Time zone: 32400000 ms", "log: Time zone override cleared",
                                 "log: Devel flags: 0x80", "log: Devel config: channel=beta", "log: Devel config: server=local" }, session.Logger.Lines);

            // 9 is past the highest log level and is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => session.Plugin.Devel_SetLogLevel(9));
            // 1 << 8 is 256, a flag bit the library refuses with NotAllowed.
            Assert.Equal(GameBoostPluginCSharp.ResultCode.NotAllowed,
                         Assert.Throws<GameBoostPluginCSharp.GameBoostException>(() => session.Plugin.Devel_SetFlags(1 << 8)).ResultCode);
            // A missing config file throws IOException.
            Assert.Throws<IOException>(() => session.Plugin.Devel_LoadConfigFile(configFile + ".missing"));
            // A null config string throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => session.Plugin.Devel_LoadConfigString(null));
        }
    }
}

public class GameBoostInGameMessagingTests
{
    [Fact]
    public void AMessageIsShownForItsEventClickedAndClosed()
    {
        // Each igm.<event> line lists images split by ';', and each image's fields split by '|':
        // file, width, height, hex ARGB backdrop, action and data.
        using (GameBoostSession session = new GameBoostSession("igm.level_up=wide.png|320|200|FF102030|show_browser|http://shop.example/;small.png|160|100|0|reward|gems"))
        {
            session.Begin();
            // An event without a line returns null rather than an empty array.
            Assert.Null(session.Plugin.InGameMessaging_GetMessageForEvent("no_such_event"));

            GameBoostPluginCSharp.InGameMessagingMessageImage[] images = session.Plugin.InGameMessaging_GetMessageForEvent("level_up");
            Assert.Equal(2, images.Length);
            // Image file names are resolved against the session directory.
            Assert.Equal(Path.Combine(session.Directory, "wide.png"), images[0].filename);
            // 0xFF102030 exceeds int.MaxValue, so it is compared as the negative int with the same
            // bits.
            Assert.Equal(new[] { 320, 200, unchecked((int)0xFF102030) }, new[] { images[0].width, images[0].height, images[0].backdropColorARGB });
            Assert.Equal(new[] { 160, 100 }, new[] { images[1].width, images[1].height });

            // Point (10, 99) lies inside image 1, which is 160 by 100, so the click succeeds with
            // code 0 and that image's action and data.
            GameBoostPluginCSharp.InGameMessagingClickResult inside = session.Plugin.InGameMessaging_NotifyImageClicked(1, 10, 99);
            Assert.Equal(new[] { "0", "reward", "gems" }, new[] { inside.resultCode.ToString(), inside.action, inside.data });
            // x = 320 on a 320-wide image is one past the last column, so the click falls outside
            // and returns BadClick with an empty action.
            GameBoostPluginCSharp.InGameMessagingClickResult outside = session.Plugin.InGameMessaging_NotifyImageClicked(0, 320, 10);
            Assert.Equal((int)GameBoostPluginCSharp.ResultCode.BadClick, outside.resultCode);
            Assert.Equal("", outside.action);

            // Closing ends the message: a second close or a click then throws, and the event does
            // not show again.
            session.Plugin.InGameMessaging_NotifyMessageClosed();
            Assert.Throws<Exception>(() => session.Plugin.InGameMessaging_NotifyMessageClosed());
            Assert.Throws<Exception>(() => session.Plugin.InGameMessaging_NotifyImageClicked(0, 1, 1));
            Assert.Null(session.Plugin.InGameMessaging_GetMessageForEvent("level_up"));

            // This devel flag shows the message again although it was closed; the flags are set
            // back to 0 afterwards.
            session.Plugin.Devel_SetFlags((int)GameBoostPluginCSharp.EGameBoostDevelFlags.KGameBoostDevelFlagAlwaysShowInGameMessages);
            Assert.Equal(2, session.Plugin.InGameMessaging_GetMessageForEvent("level_up").Length);
            session.Plugin.Devel_SetFlags(0);
        }
    }
}

public class JsonSecureConfigTests
{
    [Fact]
    public void ConfigsStartFromDefaultsAndOnlyAWholeValidBatchReplacesThem()
    {
        // Defaults are parsed as JSON objects at construction; an empty value gives null, as does
        // a name never given.
        JsonSecureConfig config = new JsonSecureConfig(new Dictionary<string, string> { { "ads", "{\"frequency\":180}" }, { "none", "" } });
        // Numbers come back as long.
        Assert.Equal(180L, config.GetConfig("ads")["frequency"]);
        Assert.Null(config.GetConfig("none"));
        Assert.Null(config.GetConfig("unknown"));

        // A batch lists single-entry objects whose values are JSON text; this valid one replaces
        // ads and adds bonus.
        config.OnSecureConfigsFound("{\"fromNetwork\":1,\"values\":[{\"ads\":\"{\\\"frequency\\\":60}\"},{\"bonus\":\"{\\\"gems\\\":2}\"}]}");
        Assert.Equal(60L, config.GetConfig("ads")["frequency"]);
        Assert.Equal(2L, config.GetConfig("bonus")["gems"]);

        // One empty value rejects the whole batch, so ads keeps 60 from the previous batch.
        config.OnSecureConfigsFound("{\"fromNetwork\":1,\"values\":[{\"ads\":\"{\\\"frequency\\\":30}\"},{\"bonus\":\"\"}]}");
        Assert.Equal(60L, config.GetConfig("ads")["frequency"]);

        // Errors, from the network or not, leave the current configs as they were.
        config.OnSecureConfigError("{\"fromNetwork\":0,\"resultCode\":65537}");
        config.OnSecureConfigError("{\"fromNetwork\":1,\"resultCode\":196609}");
        Assert.Equal(60L, config.GetConfig("ads")["frequency"]);
    }
}
