using System.Collections.Generic;
using UnityEngine;
using AlraVex;

namespace Jalbelio.CardAnimations
{
	/// <summary>
	/// A 3D layout of the four-kings animation: the places of the cards it moves.
	/// </summary>
	public class Card3DAnimationObject : ScriptableObject
	{
		public List<CardData> cards = new List<CardData>();

		/// <summary>
		/// Null for a card the layout leaves where it is.
		/// </summary>
		public CardData GetCardData(CardSuit suit, CardValue value)
		{
			return cards.Find(data => data.suit == suit && data.value == value);
		}
	}
}
