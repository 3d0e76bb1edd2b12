using System;
using SimpleJSON;

namespace Jalbelio.CIL
{
	/// <summary>
	/// The player's document as the server sent it: the identity (cil id, device id, and the
	/// business token of a Facebook player, none for a guest) and each game's project fields.
	/// </summary>
	public class CILDocument
	{
		protected JSONNode response;
		protected JSONNode data;

		public bool success { get; private set; }
		public string cilID { get; private set; }
		// True when this game's project was made by this sync.
		public bool isNewUser { get; private set; }
		public int projectCount { get; private set; }
		public JSONNode projectFields { get; private set; }
		public DateTime currentServerUnixTime { get; private set; }

		public CILDocument(JSONNode response, string gameId)
		{
			this.response = (object)response == null ? new JSONClass() : response;
			data = this.response["data"];
			cilID = data["cil_id"];
			isNewUser = data["is_new"].AsBool;
			projectCount = data["projects"].Count;
			projectFields = data["projects"][gameId];
			currentServerUnixTime = DateTime.UnixEpoch.AddSeconds(data["server_time"].AsDouble);
			// A document without an id or without this game's project is malformed.
			success = !string.IsNullOrEmpty(cilID) && projectFields.AsObject != null;
		}

		public bool IsGuest()
		{
			return string.IsNullOrEmpty(GetFacebookBusinessToken());
		}

		public string GetFacebookBusinessToken()
		{
			return data["btoken"];
		}

		public string GetDeviceId()
		{
			return data["device_id"];
		}

		public bool IsPayer(bool onlyLocal = false)
		{
			return HasFlag("is_payer", onlyLocal);
		}

		public bool IsDolphin(bool onlyLocal = false)
		{
			return HasFlag("is_dolphin", onlyLocal);
		}

		/// <summary>
		/// Local reads this game's project; otherwise the flag in any game's project counts.
		/// </summary>
		protected bool HasFlag(string key, bool onlyLocal)
		{
			if (onlyLocal)
			{
				return projectFields[key].AsInt == 1;
			}
			foreach (JSONNode project in data["projects"].Childs)
			{
				if (project[key].AsInt == 1) return true;
			}
			return false;
		}

		public void UpdateLocalField(string key, JSONNode value)
		{
			projectFields[key] = value;
		}

		/// <summary>
		/// The whole response, so a document saved as text reads back the same.
		/// </summary>
		public override string ToString()
		{
			return response.ToString();
		}
	}
}
