/*
 * A JSON array over a list of nodes; out-of-range and keyed access never throw.
 */
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			// A missing index reads as a keyless lazy node, so writing through it appends to this
			// array.
			get { return (aIndex < 0 || aIndex >= m_List.Count) ? new JSONLazyCreator(this) : m_List[aIndex]; }
			set
			{
				// Any out-of-range index, such as -1 or Count, appends instead of throwing.
				if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
				else m_List[aIndex] = value;
			}
		}

		public override JSONNode this[string aKey]
		{
			// Keys are ignored: reading one gives a lazy node, and writing one appends.
			get { return new JSONLazyCreator(this); }
			set { m_List.Add(value); }
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }

		public override IEnumerable<JSONNode> Childs { get { return m_List.ToArray(); } }

		public override string ToString()
		{
			List<string> items = m_List.ConvertAll(n => n.ToString());
			return "[" + string.Join(",", items) + "]";
		}

		public override string ToString(string aPrefix)
		{
			StringBuilder result = new StringBuilder("[");
			for (int i = 0; i < m_List.Count; i++)
			{
				result.Append(i > 0 ? ",\n" : "\n").Append(aPrefix).Append("   ").Append(m_List[i].ToString(aPrefix + "   "));
			}
			return result.Append("\n").Append(aPrefix).Append("]").ToString();
		}
	}
}
