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
}
