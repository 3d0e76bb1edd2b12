using System;
using System.Globalization;

/// <summary>
/// A named module setting with a default, replaced by the value the module bundle gives.
/// </summary>
[Serializable]
public class MHModuleProperty
{
	public string name;
	public object value;

	public MHModuleProperty(string name, object defaultValue)
	{
		this.name = name;
		this.value = defaultValue;
	}

	public int AsInt { get { return Convert.ToInt32(value, CultureInfo.InvariantCulture); } }
	public float AsFloat { get { return Convert.ToSingle(value, CultureInfo.InvariantCulture); } }
	public bool AsBool { get { return Convert.ToBoolean(value, CultureInfo.InvariantCulture); } }
	public string AsString { get { return Convert.ToString(value, CultureInfo.InvariantCulture); } }

	public override string ToString()
	{
		return AsString;
	}
}
