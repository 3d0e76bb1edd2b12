/*
 * Lays cards straight into pile models, skipping the deal, and renders piles back as text so that
 * tests can compare them as strings. Put and Show read the same CardDebug tables, so a card
 * written to Put comes back from Show in the same form, plus a "!" mark where the card is blocked.
 */
using System.Collections.Generic;
using AlraVex;

/// <summary>
/// Test helper: boards with hand-laid piles. Cards are written "8S", "10H", "KC"; a leading "_"
/// lays one face down.
/// </summary>
static class TestBoard
{
	/// <summary>
	/// Defaults to seed 1 with no animation, so boards repeat from run to run.
	/// </summary>
	public static SolitaireBoardModel New(int seed = 1, bool animated = false)
	{
		return new SolitaireBoardModel(new Player("Ann Lee") { isLocalPlayer = true }, new ShuffleModel(seed), animated);
	}

	public static List<Card> Put(SolitaireBoardModel board, CardPileModel pile, string cards)
	{
		var added = new List<Card>();
		foreach (string text in cards.Split(' '))
		{
			// The last character names the suit and everything before it names the value: "10H"
			// gives "10" and 'H'.
			string name = text.TrimStart('_');
			// An unmatched value stays ACE and an unmatched suit stays CLUB; no error is raised.
			var value = CardValue.ACE;
			foreach (var pair in CardDebug.CardValueText)
				if (pair.Value == name.Substring(0, name.Length - 1)) value = pair.Key;
			var suit = CardSuit.CLUB;
			foreach (var pair in CardDebug.CardSuitVerbose)
				if (pair.Value[0] == name[name.Length - 1]) suit = pair.Key;
			var card = new Card(suit, value);
			if (!text.StartsWith("_")) card.TurnFaceUp(false);
			pile.cards.Add(card);
			// Registers the card's pile on the board, so rules that look up where a card lies can
			// find it.
			board.cardModelToPileModel[card] = pile;
			added.Add(card);
		}
		// Interactability is recomputed once all cards are in, so cards under later ones are
		// marked blocked; Show's "!" depends on this.
		board.cardRules.UpdateCardsInteractableProperty(pile);
		return added;
	}

	/// <summary>
	/// The pile bottom first, face-down cards marked "_", blocked face-up ones "!".
	/// </summary>
	public static string Show(CardPileModel pile)
	{
		var shown = new List<string>();
		foreach (Card card in pile.cards)
			shown.Add((card.IsFaceDown() ? "_" : card.IsInteractable ? "" : "!") + CardDebug.CardValueText[card.Value] + CardDebug.CardSuitVerbose[card.Suit][0]);
		return string.Join(" ", shown);
	}

	public static void Move(SolitaireBoardModel board, List<Card> cards, CardPileModel from, CardPileModel to)
	{
		// Moves go through the board bus as player input, the same way a real drag is reported.
		board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(cards, from, to, BoardChannel.MoveCardSource.PLAYER_INPUT));
	}
}
