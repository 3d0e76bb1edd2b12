/*
 * Holds the state of a single-player tournament: one player and one round, finished as soon as its
 * game ends. Init picks the shuffle once, and GetCurrentShuffle returns that same shuffle
 * afterwards.
 */
using AlraVex;
using Jalbelio.Base;

namespace Jalbelio.SinglePlayer
{
	public class SinglePlayerTournamentModel: MHModel, ITournament
	{
		private ShuffleModel shuffleModel;

		public SinglePlayerTournamentModel() : base() {
			
		}

		//*************************************************
		// Interface stuff
		//*************************************************
		public void Init(ShuffleManager shuffleManager)
		{
			var modeSelectionHelper = GetMHModule<SinglePlayerHelperMHModule>();
			// Training mode is on only when the helper module exists and its enabled flag is true.
			// In that case the shuffle comes only from the FourK and EasyNo4K types; otherwise any
			// shuffle can be chosen.
			bool useEasierShuffleForTraining = modeSelectionHelper != null && modeSelectionHelper.enabled.AsBool;
			if (useEasierShuffleForTraining)
            {
                shuffleModel = shuffleManager.GetRandomShuffleIdOfTypes(new System.Collections.Generic.List<ShuffleModel.ShuffleType> { ShuffleModel.ShuffleType.FourK, ShuffleModel.ShuffleType.EasyNo4K });
                Log("Choosing a shuffleID from FourK AND EasyNo4K only = " + shuffleModel.GetValue().ToString());
            }
            else
            {
                Log("Choose a totally random shuffle ID");
                shuffleModel = shuffleManager.GetRandomShuffleModel();
			}

		}

		public TournamentType GetTournamentType()
		{
			return TournamentType.SinglePlayer;
		}

		public int GetNumberOfPlayers()
		{
			return 1;
		}

		public int GetRoundNumber()
		{
			return 1;
		}

		public int GetNumberOfRounds()
		{
			return 1;
		}

		public bool IsFinishedWithFinalePlayed()
		{
			return true; //after game is finished - it is finished
		}

		public ShuffleModel GetCurrentShuffle()
		{
			return shuffleModel;
		}
	}
}
