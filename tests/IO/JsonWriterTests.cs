/*
 * Checks the JSON writer's exact output and that Newtonsoft.Json can parse it back. The expected
 * text has a newline after each opened object, commas between keyed values and between array
 * items, escaped quotes, null for a null string, and a Guid as 32 hex digits without dashes.
 */
using Newtonsoft.Json.Linq;
using Quaratia.IO;

namespace Tests.IO;

public class JsonWriterTests
{
    [Fact]
    public void WriterPutsKeysValuesAndNestingIntoValidJson()
    {
        var text = new StringWriter();
        var writer = JsonWriter.Create(text);
        // Disposing the object returned by UsingObject writes the closing brace; WriteKey followed
        // by Array or another object gives a keyed value.
        using (writer.UsingObject())
        {
            writer.WriteKeyAndValue("a", 1);
            writer.WriteKey("b");
            writer.Array(new[] { 1, 2 });
            writer.WriteKey("c");
            using (writer.UsingObject())
                writer.WriteKeyAndValue("d", "x\"y");
            writer.WriteKeyAndValue("n", (string)null);
            writer.WriteKeyAndValue("g", Guid.Empty);
            writer.WriteKeyAndValue("t", true);
            writer.WriteKeyAndValue("f", 1.5);
        }

        Assert.Equal("{\n\"a\":1,\"b\":[1,2],\"c\":{\n\"d\":\"x\\\"y\"},\"n\":null,\"g\":\"00000000000000000000000000000000\",\"t\":true,\"f\":1.5}", text.ToString());
        Assert.Equal("x\"y", (string)JObject.Parse(text.ToString())["c"]["d"]);
    }

    [Fact]
    public void NullStringInAnArrayTakesOneComma()
    {
        var text = new StringWriter();
        // The null item is written as null with exactly one comma on each side of it.
        JsonWriter.Create(text).Array(new[] { "a", null, "b" });

        Assert.Equal("[\"a\",null,\"b\"]", text.ToString());
    }
}
