using SQLite4Unity3d;

namespace Jalbelio.Base
{
	/// <summary>
	/// The game's database; registering a table creates it if it is not there.
	/// </summary>
	public class DBHelper
	{
		public SQLiteConnection connection { get; private set; }

		public DBHelper(string databasePath)
		{
			connection = new SQLiteConnection(databasePath);
		}

		public void Register<T>(object table) where T : new()
		{
			connection.CreateTable<T>(SQLite.CreateFlags.ImplicitPK | SQLite.CreateFlags.AutoIncPK);
			Logger.Info("DB table " + typeof(T).Name + " ready for " + table.GetType().Name);
		}
	}
}
