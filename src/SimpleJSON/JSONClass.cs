/*
 * A JSON object stored as a list of key and node pairs. Each lookup scans the list for the first
 * matching key, and Add keeps keys unique by replacing an existing entry in place.
 */
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// A JSON object; its keys keep the order they were added in.
	/// </summary>
	public class JSONClass : JSONNode
	{
		private List<KeyValuePair<string, JSONNode>> m_Dict = new List<KeyValuePair<string, JSONNode>>();

		private int IndexOf(string aKey)
		{
			return m_Dict.FindIndex(p => p.Key == aKey);
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				int index = IndexOf(aKey);
				// A missing key reads as a lazy node holding that key, so a later write through it
				// adds the key here.
				return index < 0 ? new JSONLazyCreator(this, aKey) : m_Dict[index].Value;
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			// Unlike JSONArray, an index out of range reads as plain null, and a write there is
			// ignored.
			get { return (aIndex < 0 || aIndex >= m_Dict.Count) ? null : m_Dict[aIndex].Value; }
			set
			{
				if (aIndex < 0 || aIndex >= m_Dict.Count) return;
				m_Dict[aIndex] = new KeyValuePair<string, JSONNode>(m_Dict[aIndex].Key, value);
			}
		}

		public override int Count { get { return m_Dict.Count; } }

		/// <summary>
		/// An existing key gets the new value; an empty key adds under a fresh unique name.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			// JSONNode.Add(item) passes an empty key, so each keyless item gets a new GUID name.
			if (string.IsNullOrEmpty(aKey)) aKey = System.Guid.NewGuid().ToString();
			int index = IndexOf(aKey);
			if (index < 0) m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
			else m_Dict[index] = new KeyValuePair<string, JSONNode>(aKey, aItem);
		}

		public override JSONNode Remove(string aKey)
		{
			int index = IndexOf(aKey);
			// A missing key returns null and leaves the object unchanged.
			if (index < 0) return null;
			JSONNode removed = m_Dict[index].Value;
			m_Dict.RemoveAt(index);
			return removed;
		}

		/// <summary>
		/// Childs and Keys are copies, so the object can be changed while enumerating them.
		/// </summary>
		public override IEnumerable<JSONNode> Childs { get { return m_Dict.ConvertAll(p => p.Value); } }

		public IEnumerable<string> Keys { get { return m_Dict.ConvertAll(p => p.Key); } }

		public override string ToString()
		{
			List<string> items = m_Dict.ConvertAll(p => "\"" + Escape(p.Key) + "\":" + p.Value.ToString());
			return "{" + string.Join(",", items) + "}";
		}

		public override string ToString(string aPrefix)
		{
			StringBuilder result = new StringBuilder("{");
			for (int i = 0; i < m_Dict.Count; i++)
			{
				result.Append(i > 0 ? ",\n" : "\n").Append(aPrefix).Append("   \"").Append(Escape(m_Dict[i].Key)).Append("\" : ")
					.Append(m_Dict[i].Value.ToString(aPrefix + "   "));
			}
			return result.Append("\n").Append(aPrefix).Append("}").ToString();
		}
	}
}
