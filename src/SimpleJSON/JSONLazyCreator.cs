namespace SimpleJSON
{
	/// <summary>
	/// Stands for a key or index that is not there: it equals null and reads as empty; writing a
	/// value through it adds the value to its parent.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;

		public JSONLazyCreator(JSONNode aNode, string aKey = null)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private T Set<T>(T aVal) where T : JSONNode
		{
			if (m_Key == null) m_Node.Add(aVal);
			else m_Node.Add(m_Key, aVal);
			m_Node = null;
			return aVal;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { Set(new JSONArray()).Add(value); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Set(new JSONClass()).Add(aKey, value); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			Set(new JSONClass()).Add(aKey, aItem);
		}

		public override string Value
		{
			get { return ""; }
			set { Set(new JSONData(value)); }
		}

		public override string ToString() { return ""; }
		public override string ToString(string aPrefix) { return ""; }
	}
}
