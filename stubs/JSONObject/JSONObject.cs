// Stand-in for the JSONObject library: an object of string fields written as JSON text.
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Holds string fields only, in order; the library's JSONObject also holds numbers, booleans and
/// nested objects.
/// </summary>
public class JSONObject
{
	private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

	public void AddField(string name, string value)
	{
		fields.Add(new KeyValuePair<string, string>(name, value));
	}

	public override string ToString()
	{
		return ToString(false);
	}

	public string ToString(bool pretty)
	{
		StringBuilder text = new StringBuilder("{");
		for (int i = 0; i < fields.Count; i++)
		{
			if (i > 0) text.Append(",");
			if (pretty) text.Append("\n\t");
			text.Append(Quote(fields[i].Key)).Append(pretty ? ": " : ":").Append(Quote(fields[i].Value));
		}
		if (pretty && fields.Count > 0) text.Append("\n");
		return text.Append("}").ToString();
	}

	private static string Quote(string text)
	{
		return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";
	}
}
