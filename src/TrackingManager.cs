using Jalbelio.Base;
using Jalbelio.Events;

/// <summary>
/// Tracks the course of the player's games and tournaments: one log line per action, under the
/// tracker's category.
/// </summary>
public class TrackingManager : MHModel
{
	public TrackingManager()
	{
		EventBus.Instance.AddListener<GameChannel.StartGame>(this, (e) => Track("game_start"));
		EventBus.Instance.AddListener<GameChannel.TheGameHasFinished>(this, (e) => Track("game_end " + e.gameResult.GetResult()));
		EventBus.Instance.AddListener<TournamentChannel.TournamentEnded>(this, (e) => Track(e.userWon ? "tournament_won" : "tournament_lost"));
	}

	protected virtual string category
	{
		get { return "default"; }
	}

	protected void Track(string action)
	{
		Log("Tracking", category + " " + action);
	}
}
