namespace AlraVex
{
	public enum CardSuit { CLUB, DIAMOND, HEART, SPADE }

	/// <summary>
	/// Numbered from 0 with no gaps, so the value one above is the next rank.
	/// </summary>
	public enum CardValue { ACE, TWO, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, NINE, TEN, JACK, QUEEN, KING }

	public enum CardHighlight { NOT_HIGHLIGHTED, HIGHLIGHTED }

	public enum CardStarsTrail { STARS_TRAIL_DISABLED, STARS_TRAIL_ENABLED }

	/// <summary>
	/// One playing card: suit and value, face up or down, whether the player may pick it up, and
	/// the flags and looks its view reads. A new card lies face down.
	/// </summary>
	public class Card
	{
		public CardSuit Suit { get; private set; }
		public CardValue Value { get; private set; }
		public bool IsInteractable { get; set; }

		// Set while magic lifts the card out of its pile, so the pile's layout leaves it alone.
		public bool ignoreArrangeCardForMagicCard;
		// Set while the card's view still travels to where the model has already put it.
		public bool hasViewInTransit;
		public bool sendWrongMoveEvent = true;

		public CardHighlight highlight { get; private set; }
		public CardStarsTrail starsTrail { get; private set; }

		private bool faceUp;

		public Card(CardSuit suit, CardValue value)
		{
			Suit = suit;
			Value = value;
		}

		public bool IsFaceUp()
		{
			return faceUp;
		}

		public bool IsFaceDown()
		{
			return !faceUp;
		}

		/// <summary>
		/// animated tells the card's view whether to show the flip.
		/// </summary>
		public void TurnFaceUp(bool animated)
		{
			faceUp = true;
		}

		public void TurnFaceDown()
		{
			faceUp = false;
		}

		public void SetHighlight(CardHighlight highlight)
		{
			this.highlight = highlight;
		}

		public void SetStarsTrail(CardStarsTrail starsTrail)
		{
			this.starsTrail = starsTrail;
		}

		public override string ToString()
		{
			return CardDebug.CardValueText[Value] + " " + CardDebug.CardSuitVerbose[Suit];
		}
	}
}
