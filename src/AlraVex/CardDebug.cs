using System.Collections.Generic;

namespace AlraVex
{
	/// <summary>
	/// Readable names of suits and values, for logs and for the names of view objects and meshes.
	/// </summary>
	public static class CardDebug
	{
		public static readonly Dictionary<CardSuit, string> CardSuitVerbose = new Dictionary<CardSuit, string>
		{
			{ CardSuit.CLUB, "Clubs" }, { CardSuit.DIAMOND, "Diamonds" }, { CardSuit.HEART, "Hearts" }, { CardSuit.SPADE, "Spades" }
		};

		public static readonly Dictionary<CardValue, string> CardValueText = new Dictionary<CardValue, string>
		{
			{ CardValue.ACE, "A" }, { CardValue.TWO, "2" }, { CardValue.THREE, "3" }, { CardValue.FOUR, "4" },
			{ CardValue.FIVE, "5" }, { CardValue.SIX, "6" }, { CardValue.SEVEN, "7" }, { CardValue.EIGHT, "8" },
			{ CardValue.NINE, "9" }, { CardValue.TEN, "10" }, { CardValue.JACK, "J" }, { CardValue.QUEEN, "Q" },
			{ CardValue.KING, "K" }
		};
	}
}
