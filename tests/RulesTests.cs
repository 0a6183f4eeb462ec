using System.Linq;
using Xunit;
using static HostTests;

// The rules the rounds rest on, each on a hand that once gave a wrong result.
public class RulesTests : System.IDisposable
{
    const string T = "table/portrait_screen/";

    public void Dispose() { UnityEngine.Engine.Reset(); }

    static GRCardData Card(string code)
    {
        return new GRCardData((GRCardData.CardSuit)("HSDC".IndexOf(code[1]) + 1), (GRCardData.CardRank)("A23456789TJQK".IndexOf(code[0]) + 1));
    }

    [Fact]
    public void ASecondRunInTheSameSuitIsAMeld()
    {
        GRSeatData seat = new GRSeatData(null);
        foreach (string code in "2S 3S 4S 8S 9S TS JS 5H 5D 5C".Split(' '))
            seat.cardsPile.AddCard(Card(code));
        seat.UpdateMeldsAndDeadwood();
        Assert.Contains(seat.melds, m => m.Cards.Count == 4);
        Assert.Equal(0, seat.allDeadWood.Count);
    }

    [Fact]
    public void GroupsOfOneSizeAreTheSameOnlyWithTheSameCards()
    {
        GRGroupData a = new GRGroupData(), b = new GRGroupData();
        foreach (string code in "5H 5S 5D".Split(' '))
            a.AddCard(Card(code));
        foreach (string code in "5H 5S 5C".Split(' '))
            b.AddCard(Card(code));
        Assert.False(a.IsSameOf(b));
    }

    // The player draws 8D and throws it; the bot draws the stock's next card and discards.
    [Theory]
    [InlineData("2C 3C 4C 7H 8H 9H 7S 7D KS KC", "5C", "K[SC]")]  // its one partial meld
    [InlineData("TH JH QH KH KS KD 2C 3C 2S 2D", "4C", "KH")]     // its one run of four
    [InlineData("9C JC JS JD 9S 9D KH KS KD KC", "TC", "KH")]     // its one group of four
    public void TheBotDiscardsFromItsOnlyCandidateRatherThanBreakAMeld(string bot, string draws, string discard)
    {
        Table("AH 3H 5H 5S 6S 8S QS QD 6D AD", bot, "TD", "8D " + draws);
        Do("tap " + T + "deck", "wait 2", "tap " + T + "player_cards/8D", "wait 8");
        Assert.Matches("^TD 8D " + discard + "$", Line("discard_pile"));
    }

    [Fact]
    public void ThePlayerDrawsOneCardEvenWhenTappingTheOtherPileWhileTheFirstCardIsMoving()
    {
        Table(Knocks, Loses, "TC", "AD");
        Do("tap " + T + "deck", "tap " + T + "discard_pile/TC", "wait 2");
        Assert.Equal("AD", Line("player_cards").Split(' ').Last());
        Assert.Equal(11, Line("player_cards").Split(' ').Length);
        Assert.Equal("TC", Line("discard_pile"));

        // The pile first: with its one card on the move, and after the bot's turn with more under it.
        foreach (bool bottomCardsLeft in new[] { false, true })
        {
            Table(Knocks, Loses, "TC", "AD 6H");
            if (bottomCardsLeft)
                Do("tap " + T + "deck", "wait 2", "tap " + T + "player_cards/AD", "wait 8");
            Do("tap " + T + "discard_pile/" + Line("discard_pile").Split(' ').Last(), "tap " + T + "deck", "wait 2");
            Assert.Equal(11, Line("player_cards").Split(' ').Length);
            Assert.Empty(UnityEngine.Engine.Exceptions);
        }
    }

    // The bot knocks on KD; the player's 5H fits both its run and its group, and is laid off once, as JC is.
    [Fact]
    public void ACardThatFitsTwoMeldsIsLaidOffOnce()
    {
        Table("5H 7S 9D JC KH QD 8S 6D 4S 2C", "2H 3H 4H 5S 5D 5C 8C 9C TC AC", "TH", "QS KD");
        Do("tap " + T + "deck", "wait 2", "tap " + T + "player_cards/QS", "wait 12");
        Assert.Equal("shown", Line("round_score_popup"));
        Assert.Equal("2H 3H 4H 5H 8C 9C TC JC 5S 5D 5C AC", Line("bot_cards"));
    }

    // Taken from the pile, KD is the highest deadwood: the knock may neither throw it back nor count on doing so.
    [Fact]
    public void AKnockKeepsTheCardJustTakenFromThePile()
    {
        Table("2H 3H 4H 9S 9D 9C 5C 6C 7C AS", "6S 3S 5S 7S JH JC JD 8D 4D 5H", "KD");
        Do("tap " + T + "discard_pile/KD", "wait 2");
        Assert.Equal("KNOCK", Line("player_knock_button"));
        // Tapped again, and a card tapped, while the knock's discard moves: one card is discarded.
        Do("tap " + T + "player_knock_button", "tap " + T + "player_knock_button", "tap " + T + "player_cards/2H", "wait 8");
        Assert.Equal("AS", Line("discard_pile"));

        Table("2H 3H 4H 5H 9S 9D 9C 9H AS 2S", "6S 3S 5S 7S JH JC JD 8D 4D TH", "KD");
        Do("tap " + T + "discard_pile/KD", "wait 2");
        Assert.Equal("KNOCK [disabled]", Line("player_knock_button"));
    }
}
