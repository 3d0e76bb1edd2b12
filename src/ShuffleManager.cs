using System.Collections.Generic;
using AlraVex;
using Jalbelio.Base;
using Jalbelio.Events;

/// <summary>
/// Picks deals from the game's list of known shuffles; provided as ProviderRequestAsync of
/// ShuffleManager.
/// </summary>
public class ShuffleManager : MHModel
{
	protected List<ShuffleModel> shuffles;

	public ShuffleManager(List<ShuffleModel> shuffles)
	{
		this.shuffles = shuffles;
		EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<ShuffleManager>(this));
	}

	public ShuffleModel GetRandomShuffleModel()
	{
		return shuffles[UnityEngine.Random.Range(0, shuffles.Count)];
	}

	public ShuffleModel GetRandomShuffleIdOfTypes(List<ShuffleModel.ShuffleType> types)
	{
		List<ShuffleModel> ofTypes = shuffles.FindAll(shuffle => types.Contains(shuffle.shuffleType));
		return ofTypes[UnityEngine.Random.Range(0, ofTypes.Count)];
	}

	/// <summary>
	/// The seed alone decides the pick, so a game can always be dealt again from its seed.
	/// </summary>
	public ShuffleModel GetRandomShuffleModelForGame(int round, TournamentType tournamentType, int seed)
	{
		return shuffles[new System.Random(seed).Next(shuffles.Count)];
	}
}
