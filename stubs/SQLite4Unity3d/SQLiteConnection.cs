// Stand-in for SQLite4Unity3d: its connection, handed on to the sqlite-net-pcl package.
namespace SQLite4Unity3d
{
	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		public SQLiteConnection(string databasePath) : base(databasePath)
		{
		}
	}
}
