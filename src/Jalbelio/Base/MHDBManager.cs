using System.IO;
using UnityEngine;

namespace Jalbelio.Base
{
	/// <summary>
	/// Opens the game's database file under the persistent data path once.
	/// </summary>
	public static class MHDBManager
	{
		private static DBHelper helper;

		public static DBHelper GetHelper()
		{
			if (helper == null) helper = new DBHelper(Path.Combine(Application.persistentDataPath, "game.db"));
			return helper;
		}
	}
}
