/*
 * Checks the MiniJSON extension methods: a Hashtable of text, integer, fractional, boolean and
 * list values serializes and parses back equal, a generic dictionary serializes compactly, and
 * text of the wrong shape parses to null.
 */
using System.Collections;
using System.Collections.Generic;
using Xunit;

public class MiniJSONTests
{
    [Fact]
    public void AHashtableSurvivesARoundTrip()
    {
        // Numbers are written as long and double because Assert.Equal compares with Equals, so 120
        // as an int would not equal the parsed value.
        Hashtable table = new Hashtable { { "name", "Ann \"A\"" }, { "score", 120L }, { "ratio", 0.5 }, { "won", true }, { "rounds", new ArrayList { 1L, "two", null } } };
        Hashtable back = table.toJson().hashtableFromJson();
        Assert.Equal(table.Count, back.Count);
        foreach (DictionaryEntry entry in table)
        {
            if (entry.Value is ArrayList)
                Assert.Equal((ArrayList)entry.Value, (ArrayList)back[entry.Key]);
            else
                Assert.Equal(entry.Value, back[entry.Key]);
        }
        Assert.Equal("{\"a\":\"b\"}", new Dictionary<string, string> { { "a", "b" } }.toJson());
        // "[1]" is valid JSON but an array, so asking for an object still yields null.
        Assert.Null("[1]".hashtableFromJson());
        Assert.Null("not json".arrayListFromJson());
    }
}
