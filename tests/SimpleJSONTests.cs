/*
 * Pins down how SimpleJSON parses and writes text and binary. Parsing keeps every scalar as text
 * behind typed accessors. Missing keys read as nodes equal to null, and assigning through them
 * builds nested objects. Binary serialization writes a one-byte type tag followed by the value.
 */
using System.IO;
using SimpleJSON;
using Xunit;

public class SimpleJSONTests
{
	[Fact]
	public void ParsesNestedDocumentsWithNumbersAsTextAndATrailingComma()
	{
		// The input holds escaped quotes inside a string and a trailing comma after the last array
		// element.
		JSONNode node = JSON.Parse("{\"status\":200,\"data\":{\"players\": [{\"rank\":1,\"name\":\"R1 \\\"me\\\"\",\"isMe\":true,\"score\":2.5},]},\"list\":[1, 2 ,3]}");

		Assert.Equal("200", node["status"].Value);
		Assert.Equal(200, node["status"].AsInt);
		JSONArray players = node["data"]["players"].AsArray;
		// The trailing comma adds no empty element.
		Assert.Equal(1, players.Count);
		Assert.Equal(1, players[0]["rank"].AsInt);
		Assert.Equal("R1 \"me\"", players[0]["name"].Value);
		Assert.True(players[0]["isMe"].AsBool);
		Assert.Equal(2.5f, players[0]["score"].AsFloat);
		Assert.Equal(3, node["list"].Count);
		// Chained lookups on a missing key compare equal to null and read as 0 instead of
		// throwing.
		Assert.True(node["missing"]["deeper"] == null);
		Assert.Equal(0, node["missing"].AsInt);

		// ToString quotes every scalar, so types are lost in the text: 200 becomes "200" and true
		// becomes "true".
		Assert.Equal("{\"status\":\"200\",\"data\":{\"players\":[{\"rank\":\"1\",\"name\":\"R1 \\\"me\\\"\",\"isMe\":\"true\",\"score\":\"2.5\"}]},\"list\":[\"1\",\"2\",\"3\"]}", node.ToString());
		// Reparsing the output yields the same text, so the round trip is stable.
		Assert.Equal(node.ToString(), JSON.Parse(node.ToString("")).ToString());
	}

	[Fact]
	public void BuildsDocumentsThroughMissingKeys()
	{
		JSONClass root = new JSONClass();
		// Indexing the missing "user" key and then assigning creates the nested object.
		root["user"]["name"] = "ana";
		root["user"]["coins"].AsInt = 5;
		root.Add("refs", new JSONArray());
		root["refs"].Add(new JSONData("a"));
		Assert.Equal("{\"user\":{\"name\":\"ana\",\"coins\":\"5\"},\"refs\":[\"a\"]}", root.ToString());
		// Remove returns the detached node, so its contents stay readable; only "refs" is left in
		// the root.
		Assert.Equal("ana", (string)root.Remove("user")["name"]);
		Assert.Equal(1, root.Count);
	}

	/// <summary>
	/// Each case expects the first tag whose type gives the text back. "5" fits an int; "2.5" fits
	/// a float; "0.1234567890123" loses digits as a float and so becomes a double; "true" is a
	/// bool; anything else is a plain string.
	/// </summary>
	[Theory]
	[InlineData("5", JSONBinaryTag.IntValue)]
	[InlineData("2.5", JSONBinaryTag.FloatValue)]
	[InlineData("0.1234567890123", JSONBinaryTag.DoubleValue)]
	[InlineData("true", JSONBinaryTag.BoolValue)]
	[InlineData("abc", JSONBinaryTag.Value)]
	public void SerializeWritesTheFirstTypeThatGivesTheValueBack(string value, JSONBinaryTag tag)
	{
		var stream = new MemoryStream();
		new JSONData(value).Serialize(new BinaryWriter(stream));
		stream.Position = 0;
		var reader = new BinaryReader(stream);

		// The tag is the first byte, and the payload follows in BinaryWriter's own encoding.
		Assert.Equal(tag, (JSONBinaryTag)reader.ReadByte());
		switch (tag)
		{
			case JSONBinaryTag.IntValue: Assert.Equal(5, reader.ReadInt32()); break;
			case JSONBinaryTag.FloatValue: Assert.Equal(2.5f, reader.ReadSingle()); break;
			case JSONBinaryTag.DoubleValue: Assert.Equal(0.1234567890123, reader.ReadDouble()); break;
			case JSONBinaryTag.BoolValue: Assert.True(reader.ReadBoolean()); break;
			default: Assert.Equal("abc", reader.ReadString()); break;
		}
	}
}
