/*
 * Base JSON node with a lenient text parser: by default indexers return null, writes are ignored
 * and Value is empty, and subclasses override what they hold. The As accessors convert Value text
 * with invariant culture and fall back to zero or false rather than throwing. The equality
 * operators make a lazy node for a missing key equal to null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// A node of a JSON document. Values are kept as text and read through the As* accessors; a
	/// missing key reads as a node that equals null.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add("", aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public override string ToString() { return "JSONNode"; }
		public virtual string ToString(string aPrefix) { return "JSONNode"; }

		public virtual void Serialize(BinaryWriter aWriter) { }

		public virtual int AsInt
		{
			// Integer style only, so "12.5" or "" reads as 0.
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual bool AsBool
		{
			// Text that is not true or false, ignoring case, counts as true when not empty, so "0"
			// reads true.
			get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		/// <summary>
		/// The == below makes a lazy node equal null, so a missing key converts to a null string.
		/// </summary>
		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			// Otherwise equality is identity only: a node compared with a string, even one of the
			// same text, is not equal.
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static string Escape(string aText)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\"': result.Append("\\\""); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default: result.Append(c); break;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// A lenient reader: every value is kept as text, and an empty item before a closing
		/// bracket (a trailing comma) is skipped.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			// The stack holds the open containers and ctx the innermost one; after the last close
			// ctx is left on the root, which is returned.
			Stack<JSONNode> stack = new Stack<JSONNode>();
			JSONNode ctx = null;
			StringBuilder token = new StringBuilder();
			string tokenName = "";
			bool quoteMode = false;
			// Marks a quoted token, so an empty string "" is still kept as a value.
			bool tokenIsString = false;

			for (int i = 0; i < aJSON.Length; i++)
			{
				char c = aJSON[i];
				if (quoteMode && c != '"' && c != '\\')
				{
					token.Append(c);
					continue;
				}
				switch (c)
				{
					case '{':
					case '[':
						JSONNode node = (c == '{') ? (JSONNode)new JSONClass() : new JSONArray();
						// A nested container is added under the name read before its colon, or
						// under an empty name inside arrays.
						if (ctx != null) ctx.Add(tokenName.Trim(), node);
						stack.Push(node);
						ctx = node;
						tokenName = "";
						token.Length = 0;
						break;
					case '}':
					case ']':
						if (stack.Count == 0) throw new Exception("JSON Parse: Too many closing brackets");
						stack.Pop();
						// A pending value is added before closing, and an unquoted empty token is
						// skipped. In {"a":1,} the comma adds a and the brace adds nothing.
						if (token.Length > 0 || tokenIsString) ctx.Add(tokenName.Trim(), new JSONData(token.ToString()));
						tokenIsString = false;
						tokenName = "";
						token.Length = 0;
						if (stack.Count > 0) ctx = stack.Peek();
						break;
					case ':':
						tokenName = token.ToString();
						token.Length = 0;
						tokenIsString = false;
						break;
					case '"':
						quoteMode = !quoteMode;
						tokenIsString |= quoteMode;
						break;
					case ',':
						if (token.Length > 0 || tokenIsString) ctx.Add(tokenName.Trim(), new JSONData(token.ToString()));
						tokenIsString = false;
						tokenName = "";
						token.Length = 0;
						break;
					// Whitespace outside quotes is dropped, so unquoted tokens run together.
					case ' ':
					case '\t':
					case '\r':
					case '\n':
						break;
					case '\\':
						i++;
						char e = aJSON[i];
						switch (e)
						{
							case 't': token.Append('\t'); break;
							case 'r': token.Append('\r'); break;
							case 'n': token.Append('\n'); break;
							case 'b': token.Append('\b'); break;
							case 'f': token.Append('\f'); break;
							case 'u':
								token.Append((char)int.Parse(aJSON.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier));
								i += 4;
								break;
							default: token.Append(e); break;
						}
						break;
					default:
						token.Append(c);
						break;
				}
			}
			// Unclosed brackets raise nothing; only an open quote does.
			if (quoteMode) throw new Exception("JSON Parse: Quotation marks seems to be messed up.");
			// Input with no bracket, such as a bare 5, returns null.
			return ctx;
		}
	}
}
