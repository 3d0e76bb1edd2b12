/*
 * Holds a JSON leaf value as text and writes it either quoted and escaped, or in a tagged binary
 * form. Serialize converts the value to int, float, double and bool in turn. It keeps the first
 * type whose text form matches the stored string exactly, and otherwise falls back to writing the
 * raw string.
 */
using System.IO;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		private string m_Data;
		public JSONData (string aData)
		{
			m_Data = aData;
		}

		public JSONData (float aData)
		{
			AsFloat = aData;
		}

		public JSONData (double aData)
		{
			AsDouble = aData;
		}

		public JSONData (bool aData)
		{
			AsBool = aData;
		}

		public JSONData (int aData)
		{
			AsInt = aData;
		}

		public override string Value {
			get {
				return m_Data;
			}
			set {
				m_Data = value;
			}
		}

		public override string ToString()
		{
			return "\"" + Escape(m_Data) + "\"";
		}
		public override string ToString(string aPrefix)
		{
			// aPrefix is unused, so this gives the same text as ToString().
			return "\"" + Escape(m_Data) + "\"";
		}

		public override void Serialize (BinaryWriter aWriter)
		{
			var tmp = new JSONData("");

			tmp.AsInt = AsInt;
			if(tmp.m_Data == m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.IntValue);
				aWriter.Write(AsInt);
				return;
			}
			tmp.AsFloat = AsFloat;
			if(tmp.m_Data == m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.FloatValue);
				aWriter.Write(AsFloat);
				return;
			}
			tmp.AsDouble = AsDouble;
			if(tmp.m_Data == m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.DoubleValue);
				aWriter.Write(AsDouble);
				return;
			}

			tmp.AsBool = AsBool;
			if(tmp.m_Data == m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.BoolValue);
				aWriter.Write(AsBool);
				return;
			}
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	} // End of JSONData

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
