/*
 * Drives a Gin Rummy table through the host's text commands and checks single lines of what the
 * host reports. Each test builds a table with Table, which can also stack the deck through Deal.
 * It then sends tap, drag and wait lines through Do and reads results back with Line or Hand.
 * Table fixes the random seed and empties the persistent data folder, so scores saved by earlier
 * tests are not read back. Calling Table again within a test starts over on a new scene and data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Each job played through the host's own scene and commands.
public class HostTests : IDisposable
{
    /// <summary>
    /// Prefix of every portrait-layout path the host reports and accepts; tap targets and look keys
    /// are both built from it.
    /// </summary>
    const string T = "table/portrait_screen/";

    // Ends the scene, and with it the GameBoost session, for the tests that follow.
    public void Dispose() { Engine.Reset(); }

    /// <summary>
    /// Runs each command through Host.Run in order and joins what each returns; the tests here
    /// ignore that string and read state back with Line instead.
    /// </summary>
    internal static string Do(params string[] lines) { return string.Concat(lines.Select(Host.Run)); }

    // The value of one line of look, e.g. Line("player_cards") = "TD 6D ...".
    internal static string Line(string path) { return Regex.Match(Host.Look(), "^\\w+ " + T + path + ": (.*)$", RegexOptions.Multiline).Groups[1].Value; }

    /// <summary>
    /// An empty card line would split into one empty string, not an empty array, so Length is only
    /// meaningful once cards are dealt.
    /// </summary>
    static string[] Hand() { return Line("player_cards").Split(' '); }

    // A fresh table where the bot deals, so the player draws first; with cards given, dealt as Deal does.
    internal static GinRummyController Table(string player = null, string bot = null, string pile = null, string stock = "")
    {
        // Fixing the seed makes any use of UnityEngine.Random repeat from run to run.
        UnityEngine.Random.seed = 1;
        // Deleting and recreating the folder before pointing persistentDataPath at it gives each
        // table an empty save location.
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gin-host-tests");
        if (System.IO.Directory.Exists(data))
            System.IO.Directory.Delete(data, true);
        Application.persistentDataPath = System.IO.Directory.CreateDirectory(data).FullName;
        GinRummyController gin = Scene.Build();
        GinRummyLogic.Instance.currentSeat = gin.seats[1].Data;
        // A player hand needs bot and pile given too, since Deal splits bot and looks up pile by
        // code.
        if (player != null)
            Deal(player, bot, pile, stock);
        return gin;
    }

    // Arranges the hand about to be dealt (the bot deals) and deals it: the player's ten, the bot's ten,
    // the discard pile's card, then the stock from the top.
    internal static void Deal(string player, string bot, string pile, string stock)
    {
        // Set again here so a deal after a finished round starts from the same dealing seat as the
        // first.
        GinRummyLogic.Instance.currentSeat = GinRummyController.Instance.seats[1].Data;
        // Interleaves the hands player first, e.g. 2H AS 3H 2S ...; each hand needs at least ten
        // space-separated codes or indexing throws.
        string[] p = player.Split(' '), b = bot.Split(' ');
        List<string> order = new List<string>();
        for (int i = 0; i < 10; i++)
            order.AddRange(new[] { p[i], b[i] });
        order.Add(pile);
        // RemoveEmptyEntries lets the default empty stock add nothing.
        order.AddRange(stock.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        List<GRCardData> cards = GinRummyLogic.Instance.deck.Cards;
        // Maps each code to the deck's own card object; First throws if a code matches no card.
        List<GRCardData> top = order.Select(c => cards.First(d => Host.Code(d) == c)).ToList();
        // The chosen cards are pulled out and appended reversed, so the first code ends up last.
        // With the player's 2H first and stock 8H last, the list ends ... 8H TC ... AS 2H. Cards
        // then come off the end: the player gets 2H, the pile shows TC and the first draw is 8H.
        cards.RemoveAll(top.Contains);
        top.Reverse();
        cards.AddRange(top);
        Do("tap " + T + "deal_button", "wait 4");
    }

    [Fact]
    public void TheTableAsksForADealAndATapOnTheDeckDealsTenCardsEachAndOpensThePile()
    {
        Table();
        Assert.Equal("TAP THE DECK OR PRESS DEAL TO START THE GAME", Line("message"));
        Assert.Equal("52 face down", Line("deck"));
        Do("tap " + T + "deck", "wait 4");
        Assert.Equal(10, Hand().Length);
        Assert.Equal("10 face down", Line("bot_cards"));
        Assert.Matches("^[A2-9TJQK][HSDC]$", Line("discard_pile"));
        // 52 cards minus twenty dealt to the hands and one turned onto the pile leaves 31.
        Assert.Equal("31 face down", Line("deck"));
        Assert.Equal("YOUR TURN. DRAW A CARD!", Line("message"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Player melds 2H 3H 4H and 9S 9D 9C, leaving KS QD 5C 7D as deadwood worth 10 + 10 + 5 + 7 =
    /// 32.
    /// </summary>
    const string Player = "2H 3H 4H 9S 9D 9C KS QD 5C 7D", Bot = "AS 2S 3S 6H 6D 6C JH JC 8S 4D";

    [Fact]
    public void ThePlayerDrawsFromTheDeckOrThePileThenDiscardsButNotTheCardJustTakenFromThePile()
    {
        Table(Player, Bot, "TC", "8H");
        Do("tap " + T + "deck", "wait 2");
        Assert.Equal("8H", Hand().Last());
        Assert.Equal("YOUR TURN. DISCARD A CARD FROM YOUR HAND.", Line("message"));
        Do("tap " + T + "player_cards/KS", "wait 1.5");
        Assert.EndsWith("KS", Line("discard_pile"));
        Assert.Equal(10, Hand().Length);

        // On this table the pile card TC is taken, so tapping it in the hand leaves it there and
        // QD is discarded instead.
        Table(Player, Bot, "TC");
        Do("tap " + T + "discard_pile/TC", "wait 2");
        Assert.Equal("TC", Hand().Last());
        Assert.Equal("", Line("discard_pile"));
        Do("tap " + T + "player_cards/TC", "wait 1.5");
        Assert.Contains("TC", Hand());
        Do("tap " + T + "player_cards/QD", "wait 1.5");
        Assert.Equal("QD", Line("discard_pile"));
        Assert.DoesNotContain("QD", Hand());
    }

    [Fact]
    public void TheBotDrawsAndDiscardsOnItsTurn()
    {
        Table(Player, Bot, "TC", "8H KH");
        Do("tap " + T + "deck", "wait 2", "tap " + T + "player_cards/KS", "wait 1.5");
        Do("wait 6");
        Assert.Equal("10 face down", Line("bot_cards"));
        // 31 after the deal, 30 after the player draws, 29 once the bot draws from the stock; the
        // pile then holds TC, KS and the bot's discard.
        Assert.Equal("29 face down", Line("deck"));
        Assert.Equal(3, Line("discard_pile").Split(' ').Length);
        Assert.Equal("YOUR TURN. DRAW A CARD!", Line("message"));
    }

    [Fact]
    public void MeldsAndDeadwoodFollowTheHandSortSwitchesOrderAndADragReordersIt()
    {
        Table(Player, Bot, "TC", "5H");
        Assert.Equal("2H 3H 4H 9S 9D 9C", Line("melds"));
        Assert.Equal("KS 7D QD 5C", Line("deadwood"));
        Assert.Equal("(32)", Line("deadwood_points"));
        Do("tap " + T + "deck", "wait 2");
        Assert.Equal("2H 3H 4H 5H 9S 9D 9C", Line("melds"));
        // The first tap groups by suit, rank ascending within each suit; the second goes back to
        // melds followed by deadwood.
        Do("tap " + T + "player_sort_button", "wait 1");
        Assert.Equal("2H 3H 4H 5H 9S KS 7D 9D QD 5C 9C", Line("player_cards"));
        Do("tap " + T + "player_sort_button", "wait 1");
        Assert.Equal("2H 3H 4H 5H 9S 9D 9C KS 7D QD 5C", Line("player_cards"));
        // Dropping 2H on 9S's place puts it just before 9S, shifting 3H 4H 5H left.
        Do("drag " + T + "player_cards/2H " + T + "player_cards/9S");
        Do("wait 1");
        Assert.Equal("3H 4H 5H 2H 9S 9D 9C KS 7D QD 5C", Line("player_cards"));

        // Sorted while the drawn card still moves, the hand still goes on to its discard.
        Table(Player, Bot, "TC", "5H");
        Do("tap " + T + "deck", "tap " + T + "player_sort_button", "wait 2");
        Assert.Equal("YOUR TURN. DISCARD A CARD FROM YOUR HAND.", Line("message"));
    }

    // A card's flip ends once; a card moved again while it moves ends its move once, where the
    // second move takes it.
    [Fact]
    public void ACardsFlipEndsOnceAndACardMovedAgainWhileItMovesEndsOnceAtTheNewPlace()
    {
        GRCard card = Table(Player, Bot, "TC").seats[0].cards[0];
        int flips = 0;
        card.ShowFaceUp(a => flips++);
        Do("wait 1");
        Assert.Equal(1, flips);

        bool moved = false;
        card.MoveToPosition(Vector3.right, Quaternion.identity);
        Do("wait 0.3");
        card.MoveToPosition(Vector3.up, Quaternion.identity, c => moved = true);
        // The cap of 60 frames turns a callback that never fires into a failed assertion rather
        // than an endless loop.
        for (int i = 0; i < 60 && !moved; i++)
            Engine.Frame();
        Engine.Frame();
        Assert.True(moved);
        Assert.Equal(Vector3.up, card.transform.localPosition);
    }

    /// <summary>
    /// Prefix of the round results popup's inner elements, appended after T.
    /// </summary>
    const string P = "round_score_popup/popup/";

    // Draws the stock's top card, checks the knock button's label, taps it and waits for the results.
    static void DrawAndKnock(string label, string popup = "round_score_popup")
    {
        Do("tap " + T + "deck", "wait 2");
        Assert.Equal(label, Line("player_knock_button"));
        Do("tap " + T + "player_knock_button", "wait 8");
        Assert.Equal("shown", Line(popup));
    }

    [Fact]
    public void KnockWithTheBotsLayoffGinAndBigGinAreScoredInTheResultsPopup()
    {
        // The player discards KS and knocks on AD's 1 point. The bot's 5H lays off on the heart
        // run, leaving AS 3S 5S 7S 8D 4D = 28, so the player scores 28 - 1 = 27.
        Table("2H 3H 4H 9S 9D 9C 5C 6C 7C KS", "AS 3S 5S 7S JH JC JD 8D 4D 5H", "TC", "AD");
        DrawAndKnock("KNOCK");
        Assert.Equal("TC KS", Line("discard_pile"));
        Assert.Equal("JH JD JC AS 3S 5S 7S 8D 4D", Line("bot_cards"));
        Assert.Equal("2H 3H 4H 5H 5C 6C 7C 9S 9D 9C AD", Line("player_cards"));
        Assert.Equal("You WIN THIS ROUND", Line(P + "title_text"));
        Assert.Equal("27", Line(P + "round_1/player_1_score"));
        Assert.Equal("27", Line(P + "player_1_number_text"));
        Assert.Equal("0", Line(P + "player_3_number_text"));

        // Drawing 5H extends the heart run and 5D is discarded for gin; the bot's deadwood AS 3S
        // 5S 7S 9D 4D 6H = 35 plus a 25 gin bonus gives 60.
        Table("2H 3H 4H 8S 8D 8C JS QS KS 5D", "AS 3S 5S 7S JH JC JD 9D 4D 6H", "TC", "5H");
        DrawAndKnock("GIN");
        Assert.Equal("TC 5D", Line("discard_pile"));
        Assert.Equal("60", Line(P + "player_1_number_text"));

        Table("2H 3H 4H 5H 8S 8D 8C JS QS KS", "AS 3S 5S 7S JH JC JD 9D 4D TD", "TC", "6H");
        DrawAndKnock("BIG GIN");
        Assert.Equal("TC", Line("discard_pile"));
        Assert.Equal("71", Line(P + "player_1_number_text"));

        // Tapped as soon as the drawn card lands, before the discard step, the knock shows no dialog.
        Table(Knocks, Loses, "TC", "AD");
        Do("tap " + T + "deck", "wait 0.8", "tap " + T + "player_knock_button", "wait 1");
        Assert.Equal("", Line("player_dialog/text_guide"));
    }

    [Fact]
    public void AKnockOnMoreDeadwoodIsUndercutAndTwoCardsLeftInTheStockTie()
    {
        // The player knocks on 8D's 8 points against the bot's lone 7D, 7, so the difference of 1
        // plus the 10 undercut bonus gives the bot 11.
        Table("2H 3H 4H 9S 9D 9C 5C 6C 7C 8D", "AS 2S 3S 6H 6D 6S JH QH KH 7D", "TC", "KD");
        DrawAndKnock("KNOCK");
        Assert.Equal("Bot WINS THIS ROUND", Line(P + "title_text"));
        Assert.Equal("1", Line(P + "round_1/player_2_score"));
        Assert.Equal("10", Line(P + "round_1/player_2_bonus"));
        Assert.Equal("11", Line(P + "player_3_number_text"));

        Table(Player, Bot, "TC");
        // Set before the player's pile draw and discard, this ends the round with nothing scored
        // for either side.
        GinRummyLogic.Instance.deck.SetForTie();
        Do("tap " + T + "discard_pile/TC", "wait 2", "tap " + T + "player_cards/KS", "wait 8");
        Assert.Equal("TIE ROUND", Line(P + "title_text"));
        Assert.Equal("0", Line(P + "player_1_number_text"));
        Assert.Equal("0", Line(P + "player_3_number_text"));
    }

    /// <summary>
    /// Dealt with pile TC and stock AD, this pair gives a knock worth 27 to the player each time.
    /// </summary>
    internal const string Knocks = "2H 3H 4H 9S 9D 9C 5C 6C 7C KS", Loses = "AS 3S 5S 7S JH JC JD 8D 4D 5H";

    [Fact]
    public void TheResultsPopupStartsTheNextRoundOrANewGame()
    {
        Table(Knocks, Loses, "TC", "AD");
        DrawAndKnock("KNOCK");
        // Resume keeps the totals: the same deal again is listed as round 2 and brings the total
        // to 27 + 27 = 54.
        Do("tap " + T + P + "resume_button", "wait 3");
        Assert.Equal("", Line("round_score_popup"));
        Assert.Equal("TAP THE DECK OR PRESS DEAL TO START THE GAME", Line("message"));
        Assert.Equal("52 face down", Line("deck"));
        Deal(Knocks, Loses, "TC", "AD");
        DrawAndKnock("KNOCK");
        Assert.Equal("2", Line(P + "round_2/round"));
        Assert.Equal("27", Line(P + "round_2/player_1_score"));
        Assert.Equal("54", Line(P + "player_1_number_text"));

        // Reset clears the rounds, so the next identical knock shows no round 2 and a total of 27.
        Do("tap " + T + P + "reset_button", "wait 3");
        Assert.Equal("TAP THE DECK OR PRESS DEAL TO START THE GAME", Line("message"));
        Deal(Knocks, Loses, "TC", "AD");
        DrawAndKnock("KNOCK");
        Assert.Equal("", Line(P + "round_2/round"));
        Assert.Equal("27", Line(P + "player_1_number_text"));
    }

    [Fact]
    public void TheGameEndsAt100WithTheFinalPopupAndItsNewGameButton()
    {
        GinRummyController gin = Table();
        // Seeds the player's record with 90 so the next knock's 27 crosses 100, giving 117; 117 +
        // 50 line bonus + 100 game bonus = 267.
        gin.seats[0].Data.AddRoundResult(GRRoundScoreData.RoundResult.Gin, 90, 0);
        gin.seats[1].Data.AddRoundResult(GRRoundScoreData.RoundResult.None, 0, 0);
        Deal(Knocks, Loses, "TC", "AD");
        DrawAndKnock("KNOCK", "final_score_popup");
        const string F = "final_score_popup/popup/";
        Assert.Equal("You WIN THIS GAME", Line(F + "title_text"));
        Assert.Equal("117", Line(F + "player_1_number_text"));
        Assert.Equal("50", Line(F + "line_bonus_a"));
        Assert.Equal("100", Line(F + "game_bonus_a"));
        Assert.Equal("267", Line(F + "grand_total_a"));
        Assert.Equal("0", Line(F + "grand_total_b"));
        Do("tap " + T + F + "resume_button", "wait 3");
        Assert.Equal("", Line("final_score_popup"));
        Assert.Equal("TAP THE DECK OR PRESS DEAL TO START THE GAME", Line("message"));
        // Starting the new game from the final popup clears the seat's round points.
        Assert.Equal(0, gin.seats[0].Data.GetTotalRoundsPoints());
    }
}
