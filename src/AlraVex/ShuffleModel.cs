namespace AlraVex
{
	/// <summary>
	/// One known deal: the seed its deck is shuffled with, and what kind of game it gives.
	/// </summary>
	public class ShuffleModel
	{
		/// <summary>
		/// FourK deals can be played out to all four kings; EasyNo4K deals are easy but cannot.
		/// </summary>
		public enum ShuffleType { Normal, FourK, EasyNo4K }

		public ShuffleType shuffleType { get; private set; }
		private int value;

		public ShuffleModel(int value, ShuffleType shuffleType = ShuffleType.Normal)
		{
			this.value = value;
			this.shuffleType = shuffleType;
		}

		public int GetValue()
		{
			return value;
		}
	}
}
