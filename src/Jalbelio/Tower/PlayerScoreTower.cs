using System;
using Jalbelio.Base;
using Jalbelio.Events;
using AlraVex;

namespace Jalbelio.Tower
{
	/// <summary>
	/// The player's tower score, kept in the tower storage: the points scored on the player's board
	/// count times the round's multiplier, so the score grows during the game and climbs with the
	/// tower.
	/// </summary>
	public class PlayerScoreTower : MHModel
	{
		protected PlayerStorageTowerBase storage;
		protected IEventBus boardBus;

		public PlayerScoreTower(Player player)
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>>(this, (e) => {
				storage = e.instance;
			});
			EventBus.Instance.AddListener<GameChannel.StartGame>(this, AtStartGame);
		}

		private void AtStartGame(GameChannel.StartGame e)
		{
			if (boardBus != null)
			{
				boardBus.RemoveAllListeners(this);
			}
			boardBus = e.boardBus;
			boardBus.AddListener<BoardChannel.ScoreUpdateEvent>(this, AtScoreUpdate);
		}

		/// <summary>
		/// Without the score module every round counts x1. A card taken back off a foundation takes
		/// its multiplied points back.
		/// </summary>
		private void AtScoreUpdate(BoardChannel.ScoreUpdateEvent e)
		{
			TowerScoreMHModule module = GetMHModule<TowerScoreMHModule>();
			int points = e.points * (module == null ? 1 : module.GetMultiplier(storage.RoundCurrent));

			storage.ScoreCurrentMemory += points;
			storage.ScoreLifetimeSum += points;
			storage.ScoreAllTimeHigh = Math.Max(storage.ScoreAllTimeHigh, storage.ScoreCurrentMemory);
		}

		/// <summary>
		/// A new tower starts from no score; the all-time high and the lifetime sum stay.
		/// </summary>
		public void Reset()
		{
			storage.ScoreCurrentMemory = 0;
		}
	}
}
