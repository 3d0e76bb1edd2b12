/*
 * Most events carry nothing and mark a point in a tournament or in its modals' animations; the
 * rest carry one value set by the constructor.
 */
namespace Jalbelio.Events
{
	/// <summary>
	/// A tournament's course on the global bus.
	/// </summary>
	public class TournamentChannel : GameEvent
	{
		public class TournamentStarted : TournamentChannel
		{
			/// <summary>
			/// TournamentStarted and GameCountdownStarted both carry the TournamentType, so a
			/// listener can tell tournaments apart without keeping state.
			/// </summary>
			public TournamentType tournamentType;

			public TournamentStarted(TournamentType tournamentType)
			{
				this.tournamentType = tournamentType;
			}
		}

		public class TournamentEnded : TournamentChannel
		{
			public bool userWon;

			public TournamentEnded(bool userWon)
			{
				this.userWon = userWon;
			}
		}

		/// <summary>
		/// The cooldown after a lost tournament counts from this unix time.
		/// </summary>
		public class SetCooldownStartTime : TournamentChannel
		{
			public int startTime;

			public SetCooldownStartTime(int startTime)
			{
				this.startTime = startTime;
			}
		}

		/// <summary>
		/// The cooldown events carry no times; the start time arrives separately through
		/// SetCooldownStartTime.
		/// </summary>
		public class CooldownStarted : TournamentChannel {}

		public class CooldownFinished : TournamentChannel {}

		public class TournamentOriginChanged : TournamentChannel
		{
			public TournamentStartOrigin origin;

			public TournamentOriginChanged(TournamentStartOrigin origin)
			{
				this.origin = origin;
			}
		}

		/// <summary>
		/// These animation markers carry nothing, so a listener learns only which animation began.
		/// </summary>
		public class GameStartModalAnimationInStarted : TournamentChannel {}
		public class GameStartModalAnimationOutStarted : TournamentChannel {}
		public class GameResultsModalAnimationInStarted : TournamentChannel {}
		public class GameResultsModalAnimationOutStarted : TournamentChannel {}
		public class GameResultsModalKingBonusAnimationStarted : TournamentChannel {}
		public class TournamentTreeCupAnimationStarted : TournamentChannel {}

		public class GameResultsModalScoreAnimationStarted : TournamentChannel
		{
			/// <summary>
			/// The only animation marker that carries a value.
			/// </summary>
			public ResultType resultType;

			public GameResultsModalScoreAnimationStarted(ResultType resultType)
			{
				this.resultType = resultType;
			}
		}

		/// <summary>
		/// The 3-2-1 before a round's game starts.
		/// </summary>
		public class GameCountdownStarted : TournamentChannel
		{
			public TournamentType tournamentType;

			public GameCountdownStarted(TournamentType tournamentType)
			{
				this.tournamentType = tournamentType;
			}
		}

		public class ShopHelpBubbleClicked : TournamentChannel
		{
			/// <summary>
			/// The two flags are independent, so the bubble can open or close with or without
			/// sound.
			/// </summary>
			public bool open;
			public bool playSound;

			public ShopHelpBubbleClicked(bool open, bool playSound)
			{
				this.open = open;
				this.playSound = playSound;
			}
		}
	}
}
