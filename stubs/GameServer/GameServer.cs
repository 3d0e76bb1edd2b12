// Stand-in for the game's server: the leaderboard (/leaderboard/v1 and /v2) and player document (/cil3/v1/User) endpoints on 127.0.0.1, answering from what it has been sent.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class GameServer
{
	// Leaderboard types and the length of one version (a week, a day) in days.
	static readonly Dictionary<string, int> versionDays = new Dictionary<string, int> { { "global_weekly", 7 }, { "tower_daily", 1 } };

	class Score
	{
		public int points;
		public long reachedAt;
	}

	public readonly string url;
	// Added to the real clock, so a test can move the server into the next week or day.
	public TimeSpan clockOffset = TimeSpan.Zero;
	// The player documents by cil id; the device ids and business tokens that find them.
	public readonly Dictionary<string, JsonObject> documents = new Dictionary<string, JsonObject>();
	readonly Dictionary<string, string> cilIdByIdentity = new Dictionary<string, string>();
	// Leaderboard users (name, fbid) by game|ldb_id, and their points by game|type|version.
	readonly Dictionary<string, JsonObject> users = new Dictionary<string, JsonObject>();
	readonly Dictionary<string, Dictionary<string, Score>> boards = new Dictionary<string, Dictionary<string, Score>>();
	readonly HttpListener listener = new HttpListener();
	long updates;

	public GameServer(int port)
	{
		url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(url + "/");
	}

	public static void Main(string[] args)
	{
		string config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ConfigBaseUrls.json"));
		var server = new GameServer(new Uri((string)JsonNode.Parse(config)["fields"]["mhapi_base"]).Port);
		server.Start();
		Console.WriteLine("Game server on " + server.url);
		// --next-day-at S: S seconds after the start the clock moves a day ahead, which finishes the tower's day.
		if (args.Length == 2 && args[0] == "--next-day-at")
		{
			Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[1])));
			server.clockOffset = TimeSpan.FromDays(1);
			Console.WriteLine("Game server moved a day ahead");
		}
		Thread.Sleep(Timeout.Infinite);
	}

	public void Start()
	{
		listener.Start();
		Task.Run(async () => {
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				Answer(context);
			}
		});
	}

	public void Stop()
	{
		listener.Close();
	}

	DateTime Now { get { return DateTime.UtcNow + clockOffset; } }

	void Answer(HttpListenerContext context)
	{
		int status = 200;
		JsonObject answer;
		try
		{
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			NameValueCollection form = HttpUtility.ParseQueryString(body);
			string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
			lock (documents)
			{
				if (path.Length == 3 && path[0] == "leaderboard" && (path[1] == "v1" || path[1] == "v2"))
					answer = Leaderboard(path[2], path[1] == "v2", form, context.Request.Headers);
				else if (string.Join("/", path) == "cil3/v1/User")
					answer = Document(form);
				else
					throw new KeyNotFoundException("No endpoint " + context.Request.Url.AbsolutePath);
			}
		}
		catch (Exception e)
		{
			status = e is KeyNotFoundException ? 404 : 400;
			answer = new JsonObject { ["error"] = e.Message };
		}
		answer["status"] = status;
		byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
		try
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
		catch (Exception)
		{
			// The client has gone; the next one is still answered.
		}
	}

	static string Required(NameValueCollection form, string key)
	{
		string value = form[key];
		if (string.IsNullOrEmpty(value)) throw new ArgumentException("Missing " + key);
		return value;
	}

	// v1 adds the sent points to the player's; v2 sets them.
	JsonObject Leaderboard(string request, bool absolutePoints, NameValueCollection form, NameValueCollection headers)
	{
		string game = Required(form, "game");
		string ldbId = form["ldb_id"] ?? headers["ldb_id"] ?? headers["client_session"];
		if (string.IsNullOrEmpty(ldbId)) throw new ArgumentException("Missing ldb_id");
		string user = game + "|" + ldbId;
		var data = new JsonObject();
		switch (request)
		{
			case "UserData":
				JsonObject stored;
				if (!users.TryGetValue(user, out stored)) users[user] = stored = new JsonObject { ["name"] = "", ["fbid"] = "" };
				if (form["name"] != null) stored["name"] = form["name"];
				if (form["fbid"] != null) stored["fbid"] = form["fbid"];
				var versions = new JsonObject();
				foreach (string type in versionDays.Keys) versions[type] = Version(type);
				data["leaderboards_versions"] = versions;
				break;
			case "Ranks":
				data = Ranks(game, user, Required(form, "type"), int.Parse(form["points"] ?? "0"), absolutePoints);
				break;
			case "DeleteUser":
				users.Remove(user);
				foreach (var board in boards.Values) board.Remove(user);
				break;
			default:
				throw new KeyNotFoundException("No leaderboard request " + request);
		}
		return new JsonObject { ["data"] = data };
	}

	int Version(string type)
	{
		return (int)((Now - DateTime.UnixEpoch).TotalDays / versionDays[type]);
	}

	Dictionary<string, Score> Board(string game, string type, int version)
	{
		Dictionary<string, Score> board;
		if (!boards.TryGetValue(game + "|" + type + "|" + version, out board)) boards[game + "|" + type + "|" + version] = board = new Dictionary<string, Score>();
		return board;
	}

	// Players with points, most points first; of equal points, whoever reached them first.
	static List<string> Ranked(Dictionary<string, Score> board)
	{
		return board.Where(p => p.Value.points > 0).OrderByDescending(p => p.Value.points).ThenBy(p => p.Value.reachedAt).Select(p => p.Key).ToList();
	}

	JsonObject Ranks(string game, string user, string type, int points, bool absolutePoints)
	{
		if (!versionDays.ContainsKey(type)) throw new ArgumentException("Unknown type " + type);
		int version = Version(type);
		var board = Board(game, type, version);
		Score score;
		if (!board.TryGetValue(user, out score)) board[user] = score = new Score();
		int oldRank = Ranked(board).IndexOf(user) + 1, oldPoints = score.points;
		int newPoints = absolutePoints ? points : score.points + points;
		if (newPoints != score.points)
		{
			score.points = newPoints;
			score.reachedAt = ++updates;
		}
		List<string> ranked = Ranked(board);
		int rank = ranked.IndexOf(user) + 1;

		// The top four and the two rows either side of the player.
		var players = new JsonArray();
		for (int i = 0; i < ranked.Count; i++)
		{
			if (i < 4 || (rank > 0 && Math.Abs(i + 1 - rank) <= 2)) players.Add(Row(board, ranked, i, user, oldRank, oldPoints));
		}
		int days = versionDays[type];
		var data = new JsonObject {
			["players"] = players,
			["version"] = version,
			["seconds_until_reset"] = (int)(DateTime.UnixEpoch.AddDays((double)(version + 1) * days) - Now).TotalSeconds,
			["top_rank"] = ranked.Count,
		};
		if (ranked.Count > 0) data["top_player"] = Row(board, ranked, 0, user, oldRank, oldPoints);
		var lastBoard = Board(game, type, version - 1);
		int lastRank = Ranked(lastBoard).IndexOf(user) + 1;
		if (lastRank > 0)
		{
			// The top three of a finished version are rewarded: 3, 2 and 1.
			data["last_version"] = new JsonObject { ["version"] = version - 1, ["rank"] = lastRank, ["points"] = lastBoard[user].points, ["reward"] = Math.Max(0, 4 - lastRank) };
		}
		return data;
	}

	JsonObject Row(Dictionary<string, Score> board, List<string> ranked, int index, string user, int oldRank, int oldPoints)
	{
		string key = ranked[index];
		JsonObject stored;
		users.TryGetValue(key, out stored);
		var row = new JsonObject {
			["rank"] = index + 1,
			["points"] = board[key].points,
			["name"] = stored == null ? "" : (string)stored["name"],
			["fbid"] = stored == null ? "" : (string)stored["fbid"],
			["country"] = 0,
			["isMe"] = key == user,
		};
		if (key == user)
		{
			row["oldRank"] = oldRank;
			row["oldPoints"] = oldPoints;
		}
		return row;
	}

	// The document of the business token's player, else of the device's guest; fields sent in
	// "json" are written into the game's project, with ##date## and ##datetime## set from the clock.
	JsonObject Document(NameValueCollection form)
	{
		string game = Required(form, "game");
		string deviceId = Required(form, "device_id");
		string token = form["btoken"] ?? "";
		string identity = token != "" ? "token|" + token : "device|" + deviceId;
		JsonObject fields = (JsonObject)JsonNode.Parse(form["json"] ?? "{}");

		string cilId;
		if (!cilIdByIdentity.TryGetValue(identity, out cilId))
		{
			cilId = Guid.NewGuid().ToString("N");
			cilIdByIdentity[identity] = cilId;
			documents[cilId] = new JsonObject { ["cil_id"] = cilId, ["device_id"] = deviceId, ["btoken"] = token, ["projects"] = new JsonObject() };
		}
		JsonObject document = documents[cilId];
		JsonObject projects = document["projects"].AsObject();
		bool isNew = !projects.ContainsKey(game);
		if (isNew) projects[game] = new JsonObject();
		long now = (long)(Now - DateTime.UnixEpoch).TotalSeconds;
		foreach (var field in fields)
		{
			JsonNode value = field.Value == null ? null : field.Value.DeepClone();
			if (value is JsonValue && value.GetValueKind() == JsonValueKind.String)
				value = ((string)value).Replace("##datetime##", now.ToString()).Replace("##date##", (now - now % 86400).ToString());
			projects[game][field.Key] = value;
		}
		var data = document.DeepClone().AsObject();
		data["is_new"] = isNew;
		data["server_time"] = now;
		return new JsonObject { ["data"] = data };
	}
}
