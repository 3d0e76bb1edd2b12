using System.Collections.Generic;
using AlraVex;
using Jalbelio.Base;
using Jalbelio.Events;

/// <summary>
/// The opponents a tournament is played against; provided as ProviderRequestAsync of
/// OpponentsTable. An empty table is filled with the game's own opponents at its first use.
/// </summary>
public class OpponentsTable
{
	public class OpponentsSchema
	{
		public int Id { get; set; }
		public string name { get; set; }
	}

	private static readonly string[] defaultNames = {
		"Ann Lee", "Bruno Costa", "Chloe Martin", "Daniel Silva", "Emma Novak", "Felix Braun",
		"Grace Kim", "Hugo Lopes", "Isla Brown", "Jonas Berg", "Kira Ivanova", "Leo Rossi",
		"Maya Cohen", "Nils Olsen", "Olivia Clark", "Pedro Alves", "Rosa Diaz", "Sam Wright",
		"Tara Singh", "Victor Hugo", "Wanda Nowak", "Yuki Sato", "Zoe Adams", "Marco Bianchi"
	};

	protected DBHelper helper;

	public OpponentsTable(DBHelper helper)
	{
		this.helper = helper;
		EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<OpponentsTable>(this));
	}

	/// <summary>
	/// count different opponents, picked at random.
	/// </summary>
	public List<Player> GetRandomOpponents(int count)
	{
		if (helper.connection.Table<OpponentsSchema>().Count() == 0)
		{
			foreach (string name in defaultNames)
			{
				helper.connection.Insert(new OpponentsSchema { name = name });
			}
		}
		return helper.connection.Query<OpponentsSchema>("select * from OpponentsSchema order by random() limit ?", count).ConvertAll(o => new Player(o.name));
	}
}
