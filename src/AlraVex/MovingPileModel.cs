namespace AlraVex
{
	/// <summary>
	/// Carries cards between piles while they move. It is free for any move unless reserved for
	/// one user, such as the hint or the magic button, for the board's lifetime.
	/// </summary>
	public class MovingPileModel : CardPileModel
	{
		public string reservedFor { get; private set; }

		public MovingPileModel() : base(CardPileType.Moving)
		{
		}

		public void SetReserved(string reservedFor)
		{
			this.reservedFor = reservedFor;
		}

		public bool IsReserved()
		{
			return reservedFor != null;
		}
	}
}
