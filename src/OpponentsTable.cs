using Jalbelio.Base;

/// <summary>
/// The opponents a tournament is played against.
/// </summary>
public class OpponentsTable
{
	public class OpponentsSchema
	{
		public int Id { get; set; }
		public string name { get; set; }
	}

	protected DBHelper helper;

	public OpponentsTable(DBHelper helper)
	{
		this.helper = helper;
	}
}
