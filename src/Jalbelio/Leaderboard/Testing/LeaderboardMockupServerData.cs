/*
 * Supplies canned leaderboard replies for testing without a server. Each public property wraps one
 * fixed JSON text in a new WebRequest.Result marked OK with status code 200, so every read returns
 * a fresh object. The replies list players with rank, points, name, fbid, country and isMe, and
 * the user's entry also carries oldRank and oldPoints. Between them they cover a single player, a
 * move from second to first and a jump from rank 10 to first. GetRanks in LeaderboardBase hands
 * TwoPlayer_MoveToFirst to its callback when its override flag is set.
 */
using Jalbelio.Leaderboard.Testing;

 namespace Jalbelio.Leaderboard.Testing
{
	public class LeaderboardMockupServerData
	{
		private static string onePlayer_NotMe_Response = "{\"status\":200,\"data\":{\"players\": [{\"rank\":1,\"points\":1,\"name\":\"R1 1 wins\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":false}]},\"execution_time\":0.008}";
		private static string onePlayer_IsMe_Response = "{\"status\":200,\"data\":{\"players\": [{\"rank\":1,\"points\":1,\"name\":\"R1 1 wins (me)\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":true,\"oldRank\":0,\"oldPoints\":0},]},\"execution_time\":0.008}";
		private static string twoPlayer_MoveToFirst_Response = "{\"status\":200,\"data\":{\"players\": [{\"rank\":1,\"points\":2,\"name\":\"R1 2 wins (me)\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":true,\"oldRank\":2,\"oldPoints\":1},{\"rank\":2,\"points\":1,\"name\":\"R2 1 wins\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":false}]},\"execution_time\":0.008}";
		private static string twoPlayer_MoveToFirstFromZero_Response = "{\"status\":200,\"data\":{\"players\": [{\"rank\":1,\"points\":1,\"name\":\"R1 2 wins (me)\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":true,\"oldRank\":2,\"oldPoints\":0},{\"rank\":2,\"points\":0,\"name\":\"R2 1 wins\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":false}]},\"execution_time\":0.008}";
		private static string threePlayer_MoveToFirst_Response = "{\"status\":200,\"data\":{\"players\": [{\"rank\":1,\"points\":1,\"name\":\"R1 1 wins (me)\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":true,\"oldRank\":10,\"oldPoints\":0},{\"rank\":2,\"points\":1,\"name\":\"R2 1 wins\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":false},{\"rank\":3,\"points\":0,\"name\":\"R3 0 wins\",\"fbid\":\"0\",\"country\":\"0\",\"isMe\":false}]},\"execution_time\":0.008}";



		public static WebRequest.Result OnePlayer_NotMe { get { return GetResponse(onePlayer_NotMe_Response); } }
		public static WebRequest.Result OnePlayer_IsMe { get { return GetResponse(onePlayer_IsMe_Response); } }
		public static WebRequest.Result TwoPlayer_MoveToFirst { get { return GetResponse(twoPlayer_MoveToFirst_Response); } }
		public static WebRequest.Result TwoPlayer_MoveToFirstFromZero { get { return GetResponse(twoPlayer_MoveToFirstFromZero_Response); } }
		public static WebRequest.Result ThreePlayer_MoveToFirst { get { return GetResponse(threePlayer_MoveToFirst_Response); } }


		/// <summary>
		/// Only response, status and statusCode are assigned here.
		/// </summary>
		private static WebRequest.Result GetResponse(string responseJsonText) {
			WebRequest.Result result = new WebRequest.Result();
			result.response = responseJsonText;
			result.status = WebRequest.StatusCodes.OK;
			result.statusCode = 200;
			return result;
		}
	}
}
