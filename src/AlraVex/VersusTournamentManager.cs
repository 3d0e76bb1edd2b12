namespace AlraVex
{
	/// <summary>
	/// Base of the managers whose tournaments are played against opponents.
	/// </summary>
	public abstract class VersusTournamentManager : BaseTournamentManager
	{
		/// <summary>
		/// The running knockout tournament, null while none runs (or during the practice match).
		/// </summary>
		public TournamentModel versusTournament
		{
			get { return tournamentModel as TournamentModel; }
		}
	}
}
