namespace AlraVex
{
	/// <summary>
	/// The foundation of one suit, built up from the ace.
	/// </summary>
	public class FoundationPileModel : CardPileModel
	{
		public CardSuit SuitType { get; private set; }

		public FoundationPileModel(CardSuit suitType) : base(CardPileType.Foundation)
		{
			SuitType = suitType;
		}
	}
}
