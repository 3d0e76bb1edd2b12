using System;
using System.Collections.Generic;
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// One player's Klondike board: its piles, the deal from a shuffle, and the moves and deck
	/// resets that arrive on its own bus, checked by its rules. A card reaching a foundation scores
	/// a point and a card leaving one loses it. A stopped game detaches the board from both buses.
	/// </summary>
	public class SolitaireBoardModel : MHModel
	{
		private const int TABLEAU_PILES = 7;

		public class BoardState
		{
			// Deck resets since a card last reached a foundation.
			public int numFlipsSinceLastFoundationMove;
		}

		public IEventBus myBus { get; private set; }
		public IEventBus endGameManagerBus;
		public Player player { get; private set; }
		public ICardRules cardRules { get; private set; }
		public bool moveWithAnimations { get; private set; }
		public BoardState boardState { get; private set; }

		public CardPileModel pileDraw { get; private set; }
		public CardPileModel pileDiscard { get; private set; }
		public Dictionary<CardSuit, FoundationPileModel> pileFoundations { get; private set; }
		public List<CardPileModel> pilesTableau { get; private set; }
		// One moving pile each for the hint, the magic button and the player's moves.
		public readonly byte pileMovingFamilyCount = 3;
		public List<MovingPileModel> pileMovingFamily { get; private set; }
		public Dictionary<Card, CardPileModel> cardModelToPileModel { get; private set; }

		protected ShuffleModel shuffle;
		protected List<CardPileModel> allPiles = new List<CardPileModel>();

		/// <summary>
		/// Boards of players the user only watches move without animations.
		/// </summary>
		public SolitaireBoardModel(Player player, ShuffleModel shuffle, bool moveWithAnimations = true)
		{
			this.player = player;
			this.shuffle = shuffle;
			this.moveWithAnimations = moveWithAnimations;
			player.gameData.board = this;
			myBus = new EventBus();
			cardRules = new CardRulesKlondike();
			boardState = new BoardState();
			cardModelToPileModel = new Dictionary<Card, CardPileModel>();

			pileDraw = AddPile(new CardPileModel(CardPileType.Deck_Draw));
			pileDiscard = AddPile(new CardPileModel(CardPileType.Deck_Discard));
			pileFoundations = new Dictionary<CardSuit, FoundationPileModel>();
			foreach (CardSuit suit in Enum.GetValues(typeof(CardSuit)))
			{
				pileFoundations[suit] = AddPile(new FoundationPileModel(suit));
			}
			pilesTableau = new List<CardPileModel>();
			for (int i = 0; i < TABLEAU_PILES; i++)
			{
				pilesTableau.Add(AddPile(new CardPileModel(CardPileType.Pile)));
			}
			pileMovingFamily = new List<MovingPileModel>();
			for (int i = 0; i < pileMovingFamilyCount; i++)
			{
				pileMovingFamily.Add(AddPile(new MovingPileModel()));
			}

			myBus.AddListener<BoardChannel.MoveCardsFromPileToPile>(this, AtMoveCardsFromPileToPile);
			myBus.AddListener<BoardChannel.DeckReset>(this, AtDeckReset);
			myBus.AddListener<BoardChannel.UndoDeckReset>(this, AtUndoDeckReset);
			EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtStopGame);
		}

		private T AddPile<T>(T pile) where T : CardPileModel
		{
			allPiles.Add(pile);
			return pile;
		}

		/// <summary>
		/// Shuffles a full deck with the shuffle's seed and deals it row by row: tableau pile i gets
		/// i + 1 cards with only its top card face up, and the other 24 go face down to the draw
		/// pile.
		/// </summary>
		public void StartDeal()
		{
			List<Card> deck = new List<Card>();
			foreach (CardSuit suit in Enum.GetValues(typeof(CardSuit)))
			{
				foreach (CardValue value in Enum.GetValues(typeof(CardValue)))
				{
					deck.Add(new Card(suit, value));
				}
			}
			new Shuffler<Card>().ShuffleList(deck, shuffle.GetValue());

			int next = 0;
			for (int row = 0; row < TABLEAU_PILES; row++)
			{
				for (int i = row; i < TABLEAU_PILES; i++)
				{
					PutCard(deck[next++], pilesTableau[i]);
				}
			}
			foreach (CardPileModel pile in pilesTableau)
			{
				pile.GetLastCard().TurnFaceUp(false);
			}
			while (next < deck.Count)
			{
				PutCard(deck[next++], pileDraw);
			}
			foreach (CardPileModel pile in allPiles)
			{
				cardRules.UpdateCardsInteractableProperty(pile);
			}
			myBus.Publish(new BoardChannel.GenerateCardsAfterDeal());
		}

		private void PutCard(Card card, CardPileModel pile)
		{
			pile.cards.Add(card);
			cardModelToPileModel[card] = pile;
		}

		public bool isMyPile(CardPileModel pile)
		{
			return allPiles.Contains(pile);
		}

		public bool isMyCard(Card card)
		{
			return cardModelToPileModel.ContainsKey(card);
		}

		/// <summary>
		/// The first moving pile that is not reserved and carries no card. With includeViewInTransit,
		/// a pile whose cards all have their views still in transit counts as free too.
		/// </summary>
		public MovingPileModel GetFirstFreeMovingPile(bool includeViewInTransit = false)
		{
			foreach (MovingPileModel pile in pileMovingFamily)
			{
				if (pile.IsReserved())
				{
					continue;
				}
				bool free = true;
				foreach (Card card in pile.cards)
				{
					free = free && includeViewInTransit && card.hasViewInTransit;
				}
				if (free)
				{
					return pile;
				}
			}
			return null;
		}

		public bool IsBoardBusyWithAnimation()
		{
			foreach (Card card in cardModelToPileModel.Keys)
			{
				if (card.hasViewInTransit)
				{
					return true;
				}
			}
			return false;
		}

		public void AtMoveCardsFromPileToPile(BoardChannel.MoveCardsFromPileToPile e)
		{
			// Only the player's own moves are checked; magic, undo and the automatic end know their
			// destination, and a rollback undoes a move that was never made.
			if (!e.isRollback && e.moveCardSource == BoardChannel.MoveCardSource.PLAYER_INPUT
				&& !(cardRules.CardCanBeMovedFrom(e.sentCards[0], e.fromPile) && cardRules.CanAddCards(e.sentCards, e.toPile, e.fromPile)))
			{
				Log("Refused move of " + e.sentCards[0] + " to " + e.toPile.pileType);
				return;
			}

			// Cards lie face down only in the draw pile.
			foreach (Card card in e.sentCards)
			{
				if (e.toPile.pileType == CardPileType.Deck_Draw)
					card.TurnFaceDown();
				else
					card.TurnFaceUp(true);
			}
			TransferCards(e.sentCards, e.fromPile, e.toPile, e.moveCardSource);

			Card uncovered = e.fromPile.GetLastCard();
			if (e.fromPile.pileType == CardPileType.Pile && uncovered != null && uncovered.IsFaceDown())
			{
				uncovered.TurnFaceUp(true);
				cardRules.UpdateCardsInteractableProperty(e.fromPile, e.moveCardSource);
				myBus.Publish(new BoardChannel.AfterCardTurnFace(uncovered));
			}

			int points = 0;
			if (e.toPile.pileType == CardPileType.Foundation)
			{
				points += e.sentCards.Count;
				boardState.numFlipsSinceLastFoundationMove = 0;
			}
			if (e.fromPile.pileType == CardPileType.Foundation)
			{
				points -= e.sentCards.Count;
			}
			if (points != 0)
			{
				player.gameData.SetPlayerScore(player.gameData.score + points);
				myBus.Publish(new BoardChannel.ScoreUpdateEvent(player.gameData.score, points, player, e.sentCards[0]));
			}
			myBus.Publish(new BoardChannel.AfterCardsReachedDestination(e.moveCardSource));
		}

		/// <summary>
		/// Only an empty draw pile is refilled: the discard pile goes back face down, so the card
		/// drawn first is drawn first again.
		/// </summary>
		public void AtDeckReset(BoardChannel.DeckReset e)
		{
			if (pileDraw.GetCardsCount() > 0 || pileDiscard.GetCardsCount() == 0)
			{
				return;
			}
			boardState.numFlipsSinceLastFoundationMove++;
			TurnOver(pileDiscard, pileDraw, e.moveCardSource);
		}

		public void AtUndoDeckReset(BoardChannel.UndoDeckReset e)
		{
			if (pileDiscard.GetCardsCount() > 0 || pileDraw.GetCardsCount() == 0)
			{
				return;
			}
			boardState.numFlipsSinceLastFoundationMove = Math.Max(0, boardState.numFlipsSinceLastFoundationMove - 1);
			TurnOver(pileDraw, pileDiscard, BoardChannel.MoveCardSource.UNDO);
		}

		private void TurnOver(CardPileModel fromPile, CardPileModel toPile, BoardChannel.MoveCardSource moveSource)
		{
			List<Card> cards = new List<Card>(fromPile.cards);
			cards.Reverse();
			foreach (Card card in cards)
			{
				if (toPile == pileDraw)
					card.TurnFaceDown();
				else
					card.TurnFaceUp(false);
			}
			TransferCards(cards, fromPile, toPile, moveSource);
		}

		private void TransferCards(List<Card> cards, CardPileModel fromPile, CardPileModel toPile, BoardChannel.MoveCardSource moveSource)
		{
			foreach (Card card in cards)
			{
				fromPile.cards.Remove(card);
				PutCard(card, toPile);
			}
			cardRules.UpdateCardsInteractableProperty(fromPile, moveSource);
			cardRules.UpdateCardsInteractableProperty(toPile, moveSource);
			myBus.Publish(new BoardChannel.UpdateMoveCardViewsFromPileToPile(cards, fromPile, toPile, moveSource));
		}

		public void AtStopGame(GameChannel.StopGame e)
		{
			myBus.RemoveAllListeners(this);
			EventBus.Instance.RemoveAllListeners(this);
		}
	}
}
