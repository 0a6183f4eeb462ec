/*
 * Plays the settings, help, quit, rotation and remove-ads flows through host commands. Each flow
 * is checked three ways: the look output, captured console output, and singleton state such as the
 * sound manager, push flag and ad manager. Start empties the data folder and builds the scene as a
 * first launch. Dispose resets the engine and clears any product marked owned for a test. To show
 * what persists, some tests restart with quit and Scene.Build, which keep the data folder, and
 * others with Start, which empties it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The settings, help, quit, rotation and remove-ads jobs played through the host's own scene and commands.
public class HostUITests : IDisposable
{
    /// <summary>
    /// S prefixes elements inside the settings popup and is passed as Line's screen to read them.
    /// </summary>
    const string T = "table/portrait_screen/", S = T + "settings_popup/popup/";

    public void Dispose()
    {
        Engine.Reset();
        GoogleIAB.SetOwnedForTest(null);
    }

    /// <summary>
    /// Unlike the game tests' helper, this discards what each line returns.
    /// </summary>
    static void Do(params string[] lines) { foreach (string line in lines) Host.Run(line); }

    // The value of one line of look, e.g. Line("settings_popup") = "shown"; "" when it is not on screen.
    static string Line(string path, string screen = T) { return Regex.Match(Host.Look(), "^\\w+ " + screen + path + ": (.*)$", RegexOptions.Multiline).Groups[1].Value; }

    // Starts the game on a fresh data folder, as a first launch.
    static void Start()
    {
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gin-host-ui-tests");
        if (System.IO.Directory.Exists(data))
            System.IO.Directory.Delete(data, true);
        Application.persistentDataPath = System.IO.Directory.CreateDirectory(data).FullName;
        // As in a fresh process: no winner kept from an earlier test's game leads the first hand.
        GinRummyLogic.Instance.winnerSeat = null;
        Scene.Build();
    }

    [Fact]
    public void TheSettingsOpenAndCloseMuteAndStopPushAcrossARestartAndLeadToHowToPlayAndRemoveAds()
    {
        Start();
        Do("tap " + T + "settings_button", "wait 1");
        Assert.Equal("shown", Line("settings_popup"));
        // Both checkboxes are toggled off before closing, so muting and stopping push are checked
        // after the popup is gone.
        Do("tap " + S + "sound_checkbox", "wait 1", "tap " + S + "notifications_checkbox", "wait 1", "tap " + S + "close_button", "wait 1");
        Assert.Equal("", Line("settings_popup"));
        Assert.True(F2USoundManager.Instance.IsMuted);
        Assert.False(UAirship.IsPushEnabled);

        // Rebuilding with Scene.Build rather than Start keeps the data folder, so the settings
        // must come back from what was saved.
        Do("quit");
        Scene.Build();
        Assert.True(F2USoundManager.Instance.IsMuted);
        Assert.False(UAirship.IsPushEnabled);
        Do("tap " + T + "settings_button", "wait 1");
        Assert.Equal("SOUND OFF [checked]", Line("sound_checkbox", S));
        Assert.Equal("NOTIFICATIONS OFF [checked]", Line("notifications_checkbox", S));
        // Toggling each box again has to undo both effects.
        Do("tap " + S + "sound_checkbox", "wait 1", "tap " + S + "notifications_checkbox", "wait 1");
        Assert.False(F2USoundManager.Instance.IsMuted);
        Assert.True(UAirship.IsPushEnabled);

        Do("tap " + S + "how_to_play_button", "wait 1");
        Assert.Equal("", Line("settings_popup"));
        Assert.Equal("shown", Line("how_to_play_popup"));
        // The remove-ads button replaces settings with the purchase confirmation rather than
        // stacking on it.
        Do("tap " + T + "how_to_play_popup/popup/close_button", "wait 1", "tap " + T + "settings_button", "wait 1", "tap " + S + "remove_ads_button", "wait 1");
        Assert.Equal("", Line("settings_popup"));
        Assert.Equal("shown", Line("confirm_purchase_popup"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HowToPlayPagesOnAndBackWithItsCounterAndCloses()
    {
        const string H = T + "how_to_play_popup/popup/";
        Start();
        Do("tap " + T + "settings_button", "wait 1", "tap " + S + "how_to_play_button", "wait 1");
        // Nine pages; on the first, back is disabled.
        Assert.Equal("1/9", Line("page_counter_text", H));
        Assert.StartsWith("Your goal in Gin Rummy", Line("main_text", H).Trim());
        Assert.Equal("BACK [disabled]", Line("back_button", H));
        // Eight taps on next move from page 1 to page 9.
        for (int page = 2; page <= 9; page++)
            Do("tap " + H + "next_button", "wait 0.5");
        Assert.Equal("9/9", Line("page_counter_text", H));
        Assert.StartsWith("The first player to reach 100 points", Line("main_text", H).Trim());
        Assert.Equal("NEXT [disabled]", Line("next_button", H));
        Do("tap " + H + "back_button", "wait 0.5");
        Assert.Equal("8/9", Line("page_counter_text", H));
        Assert.Equal("NEXT", Line("next_button", H));
        Assert.Equal("BACK", Line("back_button", H));
        Do("tap " + H + "close_button", "wait 1");
        Assert.Equal("", Line("how_to_play_popup"));
    }

    [Fact]
    public void EscapeAsksToQuitYesEndsTheHostNoGoesBackAndEscapeClosesThePopups()
    {
        const string M = T + "message_popup/popup/";
        Start();
        // Host.Main reads the scripted commands from standard input, and its output is captured;
        // finally restores the real output even if Main throws.
        System.IO.TextWriter stdout = Console.Out;
        System.IO.StringWriter output = new System.IO.StringWriter();
        Console.SetIn(new System.IO.StringReader("key Escape\nwait 1\nlook\ntap " + M + "accept_button\nwait 1\nlook\n"));
        Console.SetOut(output);
        // The data flag points Main at the folder Start just prepared.
        try { Host.Main(new[] { "--data", Application.persistentDataPath }); }
        finally { Console.SetOut(stdout); }
        string shown = output.ToString();
        Assert.Contains("text " + M + "confirmation_text: ARE YOU SURE TO QUIT THE GAME?", shown);
        // Accepting the quit dialog ends Main with this as its last output.
        Assert.EndsWith("Application.Quit\n", shown);

        // A new scene is needed after Main has quit; cancel must close the dialog and leave the
        // table waiting for a deal.
        Scene.Build();
        Do("key Escape", "wait 1", "tap " + M + "cancel_button", "wait 1");
        Assert.Equal("", Line("message_popup"));
        Assert.Equal("TAP THE DECK OR PRESS DEAL TO START THE GAME", Line("message"));

        Do("tap " + T + "settings_button", "wait 1", "key Escape", "wait 1");
        Assert.Equal("", Line("settings_popup"));
        Do("tap " + T + "settings_button", "wait 1", "tap " + S + "how_to_play_button", "wait 1", "key Escape", "wait 1");
        Assert.Equal("", Line("how_to_play_popup"));
        // The popup a completed purchase shows.
        GRPopupsController.Instance.ShowCompletePurchasePopup();
        Do("wait 1", "key Escape", "wait 1");
        Assert.Equal("", Line("complete_purchase_popup"));
        Assert.Equal("", Line("message_popup"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RotationSwitchesTheLayoutWithTheTableAPopupAndTheMessageAndReloadsTheAds()
    {
        Start();
        // The hand is dealt first so rotation is checked with cards on the table, not only the
        // empty layout.
        Do("tap " + T + "deck", "wait 12");
        string portrait = Host.Look();
        Assert.Contains("cards " + T + "player_cards: ", portrait);
        System.IO.TextWriter stdout = Console.Out;
        System.IO.StringWriter output = new System.IO.StringWriter();
        Console.SetOut(output);
        // Output is captured only around the rotation, so the banner pattern below matches just
        // its ad calls; (.|\n)* lets each match span lines.
        try { Do("rotate", "wait 1"); }
        finally { Console.SetOut(stdout); }
        Assert.True(GRScreenLayoutController.Instance.IsScreenLandscape());
        // Identical look apart from the screen name shows every element carried its state over to
        // the new layout.
        Assert.Equal(portrait.Replace("portrait_screen", "landscape_screen"), Host.Look());
        Assert.Matches("destroyed banner(.|\n)*created banner(.|\n)*showing banner", output.ToString());

        Do("tap table/landscape_screen/settings_button", "wait 1");
        string landscape = Host.Look();
        Assert.Contains("popup table/landscape_screen/settings_popup: shown", landscape);
        Do("rotate", "wait 1");
        // A popup open in landscape must come back open in portrait.
        Assert.Equal(landscape.Replace("landscape_screen", "portrait_screen"), Host.Look());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RemoveAdsAsksToBuyAnUnpaidBuyFailsAnOwnedProductRemovesTheAdsThereAndAtFirstLaunch()
    {
        // AdsOff names the product marked owned for the second half of the test.
        const string C = T + "confirm_purchase_popup/popup/", AdsOff = "com.valdefen.gin.adsoff";
        Start();
        Do("tap " + T + "settings_button", "wait 1", "tap " + S + "remove_ads_button", "wait 1");
        Assert.Equal("CONFIRM YOUR PURCHASE", Line("confirmation_title", C));
        // With nothing owned, accepting leaves the confirmation up and ads on.
        Do("tap " + C + "accept_button", "wait 1");
        Assert.Equal("shown", Line("confirm_purchase_popup"));
        Assert.True(AdManager.Instance.AdsEnabled);
        Do("tap " + C + "cancel_button", "wait 1");
        Assert.Equal("", Line("confirm_purchase_popup"));

        // With the product owned, the same button turns ads off and shows the completion popup.
        GoogleIAB.SetOwnedForTest(AdsOff);
        Do("tap " + T + "settings_button", "wait 1", "tap " + S + "remove_ads_button", "wait 1");
        Assert.False(AdManager.Instance.AdsEnabled);
        Assert.Equal("shown", Line("complete_purchase_popup"));
        Do("tap " + T + "complete_purchase_popup/popup/ok_button", "wait 1", "tap " + T + "settings_button", "wait 1");
        Assert.Equal("", Line("complete_purchase_popup"));
        // Once ads are removed, the button shows no label and is disabled.
        Assert.Equal(" [disabled]", Line("remove_ads_button", S));

        System.IO.TextWriter stdout = Console.Out;
        System.IO.StringWriter output = new System.IO.StringWriter();
        Console.SetOut(output);
        // Start empties the data folder, but the owned product stays set until Dispose, so even a
        // first launch must start with ads off; the captured startup output is checked for the
        // absence of an ad line.
        try { Start(); Do("wait 2"); }
        finally { Console.SetOut(stdout); }
        Assert.False(AdManager.Instance.AdsEnabled);
        Assert.DoesNotContain("Ads stand-in:", output.ToString());
        Do("tap " + T + "settings_button", "wait 1");
        Assert.Equal(" [disabled]", Line("remove_ads_button", S));
        Assert.Empty(Engine.Exceptions);
    }
}
