using System.Collections.Generic;
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Modals;
using Jalbelio.MHResources;
using Jalbelio.Navigation;
using Jalbelio.SinglePlayer;
using HintPowerUp;

namespace AlraVex
{
	/// <summary>
	/// The game screen. Once its modal has entered, it deals the current tournament's shuffle to a
	/// board for each player of the game, binds the local player's board to the board view, its
	/// parts and the power-up buttons, and starts the game when the cards have their views. The
	/// local player's game ends when the board is cleared, when the player gives up with the
	/// new-game button (shown once the board is stuck), when the end-game timer that an opponent's
	/// finish starts runs out, or as a forfeit when the modal is closed. The game is paused while
	/// another modal is on top of it. The opponents play their own boards meanwhile, one move at a
	/// time at a pace set by the local player's level. Once the local board is all face up with an
	/// empty deck, its cards go to their foundations by themselves. A classic game that would end
	/// lost first opens the narrow-loss offer; bought, the game goes on.
	/// </summary>
	public class GameModalKlondike : MHBehaviour, IModalEventListener
	{
		private const int CARDS_PER_SUIT = 13;
		// Seconds between two moves of an opponent: level 0 plays every 4 seconds, level 6 and up
		// every second.
		private const float OPPONENT_MOVE_SECONDS = 4f;
		private const float OPPONENT_MOVE_SECONDS_PER_LEVEL = 0.5f;
		private const float OPPONENT_MOVE_SECONDS_MIN = 1f;

		public GameObject boardSlot;
		public GameObject avatarSlot;
		public GameObject animationLayer;
		public GameObject magicButton;
		public string nameTextName = "UserName";
		public string scoreTextName = "UserScore";

		// The local player's board view, pooled so that it outlives the modal for the screens that
		// follow the game.
		public SolitaireBoardViewModel boardViewModel { get; private set; }

		private ModalViewModel myModalView;
		private ModalViewModel topModal;
		private ITournament tournament;
		private TournamentManager classicManager;
		private Player localPlayer;
		private List<Player> players;
		private SolitaireBoardModel board;
		private HintStrategy hintStrategy;
		private Dictionary<Player, HintStrategy> opponentStrategies = new Dictionary<Player, HintStrategy>();
		private float opponentMoveWait;
		private IEventBus endGameManagerBus = new EventBus();
		private bool running, stopped, destroyed, paused, stuck, behind, boardChanged, endGameTimerStarted;
		private bool autoEnding, offeringNarrowLoss, narrowLossBought;

		public void AtModalAttach(ModalChannel.AtModalAttach e)
		{
			myModalView = e.modalViewModel;
		}

		public void AtModalShow(ModalChannel.AtModalShow e) {}

		public void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e) {}

		/// <summary>
		/// The round has been set up by now, whatever node opened the game.
		/// </summary>
		public void AtModalEnter(ModalChannel.AtModalEnter e)
		{
			DealGame();
		}

		public void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e) {}

		public void AtModalClickClose(ModalChannel.AtModalTouchClose e)
		{
			EndGame(true);
		}

		public void AtModalHide(ModalChannel.AtModalHide e) {}

		public void AtModalExit(ModalChannel.AtModalExit e) {}

		public void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e) {}

		public void AtModalDetach(ModalChannel.AtModalDetach e)
		{
			StopGame();
		}

		private void DealGame()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, ev => localPlayer = ev.instance.userPlayer);
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, ev => {
				tournament = ev.instance.tournamentModel;
				classicManager = ev.instance as TournamentManager;
			});
			EventBus.Instance.AddListener<SlotChannel.CurrentModalChanged>(this, AtCurrentModalChanged);
			EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtStopGame);
			topModal = myModalView;

			players = PlayersOf(tournament);
			ShuffleModel shuffle = tournament.GetCurrentShuffle();
			Log("GameModal", "Deal " + shuffle.GetValue() + " to " + players.Count + " players");
			EventBus.Instance.Publish(new DebugChannel.ShuffleID(shuffle.GetValue()));
			EventBus.Instance.AddListener<DebugChannel.EnabledMenu>(this, e => EventBus.Instance.Publish(new DebugChannel.ShuffleID(shuffle.GetValue())));
			foreach (Player player in players)
			{
				player.gameData.SetPlayerScore(0);
				player.gameData.SetStuck(false);
				SolitaireBoardModel playerBoard = new SolitaireBoardModel(player, shuffle, player.isLocalPlayer);
				playerBoard.myBus.AddListener<BoardChannel.ScoreUpdateEvent>(this, AtScoreUpdate);
				if (!player.isLocalPlayer)
				{
					playerBoard.StartDeal();
					opponentStrategies[player] = new HintStrategy(playerBoard);
				}
			}
			opponentMoveWait = OpponentMoveSeconds();

			board = localPlayer.gameData.board;
			board.endGameManagerBus = endGameManagerBus;
			board.myBus.AddListener<BoardChannel.BoardGeneratedCards>(this, AtBoardGeneratedCards);
			board.myBus.AddListener<BoardChannel.AfterCardsReachedDestination>(this, e => boardChanged = true);
			board.myBus.AddListener<BoardChannel.DeckReset>(this, e => boardChanged = true);
			board.myBus.AddListener<BoardChannel.StartNarrowLossTimer>(this, e => narrowLossBought = offeringNarrowLoss);
			endGameManagerBus.AddListener<BoardChannel.ElapsedEndGameTimer>(this, e => EndGame(false));
			hintStrategy = new HintStrategy(board);
			new HintManager(board.myBus, hintStrategy);
			new UserBoardMagicManager().init(localPlayer);

			boardViewModel = Spawn("SolitaireBoardUser", boardSlot).GetComponent<SolitaireBoardViewModel>();
			boardViewModel.name = "SolitaireBoardUser";
			boardViewModel.Init();
			boardViewModel.AttachModel(board, this);
			boardViewModel.deckResetGO = BoardPart("DrawAndDiscard/Draw/DeckReset");
			boardViewModel.magicBtnGO = magicButton;
			board.myBus.Publish(new SolitaireChannel.AttachedFoundation(BoardPart("Foundations")));
			board.myBus.Publish(new SolitaireChannel.AttachedTableau(BoardPart("Tableau")));
			board.myBus.Publish(new SolitaireChannel.AttachedDrawAndDiscard(BoardPart("DrawAndDiscard")));
			board.myBus.Publish(new SolitaireChannel.AttachedMovingLayer(BoardPart("MovingLayer")));
			board.myBus.Publish(new SolitaireChannel.AttachedAvatarToPlayer(Spawn("Avatar", avatarSlot)));
			board.myBus.Publish(new SolitaireChannel.AttachedNameViewToPlayer(nameTextName, localPlayer));
			board.myBus.Publish(new SolitaireChannel.AttachedScoreViewToPlayer(scoreTextName, board));
			board.myBus.Publish(new SolitaireChannel.AttachedScoreAnimations(Spawn("ScoreAnimations", animationLayer)));
			ConnectPowerUps<GameBoardInsertable.UseHint>();
			ConnectPowerUps<GameBoardInsertable.UseMagic>();
			ConnectPowerUps<GameBoardInsertable.UseUndo>();
			ConnectPowerUps<GameBoardInsertable.BuyMagic>();
			board.myBus.Publish(new SolitaireChannel.StartDeal());
			if (tournament.GetTournamentType() == TournamentType.Tower)
			{
				AttachTowerViews();
			}
		}

		/// <summary>
		/// The players of the local player's match, or the local player alone.
		/// </summary>
		private List<Player> PlayersOf(ITournament tournament)
		{
			PlayerMatch match = null;
			if (tournament is TournamentModel)
				match = ((TournamentModel)tournament).GetLocalMatch();
			else if (tournament is PracticeGameModel)
				match = ((PracticeGameModel)tournament).GetPracticeMatch();
			return match != null ? new List<Player>(match.players) : new List<Player> { localPlayer };
		}

		private GameObject Spawn(string element, GameObject parent)
		{
			GameObject go = PoolManager.SpawnObject(ResourceLoader.LoadPrefab("GameModal", element));
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		private GameObject BoardPart(string path)
		{
			return boardViewModel.transform.Find(path).gameObject;
		}

		private void ConnectPowerUps<T>() where T : GameBoardInsertable
		{
			foreach (T part in GetComponentsInChildren<T>(true))
			{
				board.myBus.Publish(new SolitaireChannel.ConnectPowerUpToBoardBus<T>(part.gameObject));
			}
		}

		/// <summary>
		/// The tower's floors and multiplier for the current round, and the last finished period's
		/// result, which the toast shows once on this board or drops by itself.
		/// </summary>
		private void AttachTowerViews()
		{
			EventBus.Instance.Publish(new SlotChannel.AttachPrefab("TowerCommonSkin", "Tower", "slot_tower", null, gameObject, false));
			EventBus.Instance.Publish(new SlotChannel.AttachPrefab("TowerLeaderboard", "LastResult", "slot_tower_last_result", go => go.GetComponent<Jalbelio.Leaderboard.TowerLeaderboardLastResult>().Init(board.myBus), gameObject, false));
		}

		private void AtBoardGeneratedCards(BoardChannel.BoardGeneratedCards e)
		{
			running = true;
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<Game>(new Game(boardViewModel)));
			EventBus.Instance.Publish(new GameChannel.StartGame(board.myBus, players));
			EventBus.Instance.Publish(new GameChannel.BoardReadyTest(board));
			UpdatePause();
		}

		private void Update()
		{
			if (!running)
			{
				return;
			}
			if (localPlayer.gameData.isStuck || IsCleared(board))
			{
				EndGame(false);
				return;
			}
			if (boardChanged)
			{
				boardChanged = false;
				if (!autoEnding && IsAllFaceUp())
				{
					autoEnding = SendNextCardToFoundation();
				}
				if (!stuck && !autoEnding && IsStuck(board, hintStrategy))
				{
					stuck = true;
					board.myBus.Publish(new BoardChannel.EnableNewGameButton());
				}
			}
			PlayOpponents();
			foreach (Player player in players)
			{
				if (!endGameTimerStarted && player != localPlayer && (player.gameData.isStuck || IsCleared(player.gameData.board)))
				{
					endGameTimerStarted = true;
					board.myBus.Publish(new BoardChannel.StartEndGameTimer(player));
				}
			}
		}

		private static bool IsCleared(SolitaireBoardModel board)
		{
			foreach (FoundationPileModel foundation in board.pileFoundations.Values)
			{
				if (foundation.GetCardsCount() < CARDS_PER_SUIT)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// No card move is left on the board, and no card of the deck fits anywhere.
		/// </summary>
		private static bool IsStuck(SolitaireBoardModel board, HintStrategy hintStrategy)
		{
			if (hintStrategy.getAvailableCardMove() != null)
			{
				return false;
			}
			List<Card> deck = new List<Card>(board.pileDraw.cards);
			deck.AddRange(board.pileDiscard.cards);
			List<CardPileModel> targets = new List<CardPileModel>(board.pileFoundations.Values);
			targets.AddRange(board.pilesTableau);
			foreach (Card card in deck)
			{
				Card probe = new Card(card.Suit, card.Value) { IsInteractable = true };
				probe.TurnFaceUp(false);
				foreach (CardPileModel pile in targets)
				{
					if (board.cardRules.CanAddCards(probe, pile))
					{
						return false;
					}
				}
			}
			return true;
		}

		private float OpponentMoveSeconds()
		{
			return Mathf.Max(OPPONENT_MOVE_SECONDS_MIN, OPPONENT_MOVE_SECONDS - OPPONENT_MOVE_SECONDS_PER_LEVEL * localPlayer.GetLevel());
		}

		/// <summary>
		/// While the game is not paused, each opponent that is not stuck makes one move when its
		/// time comes, as the rules let the user: the hint's card move, else a draw or the deck
		/// reset. With none of them left it is stuck.
		/// </summary>
		private void PlayOpponents()
		{
			if (paused)
			{
				return;
			}
			opponentMoveWait -= Time.deltaTime;
			if (opponentMoveWait > 0)
			{
				return;
			}
			opponentMoveWait += OpponentMoveSeconds();
			foreach (KeyValuePair<Player, HintStrategy> opponent in opponentStrategies)
			{
				SolitaireBoardModel opponentBoard = opponent.Key.gameData.board;
				if (opponent.Key.gameData.isStuck)
				{
					continue;
				}
				Hint hint = opponent.Value.getAvailableCardMove();
				if (hint != null)
				{
					CardPileModel from = hint.GetSource();
					int index = from.cards.IndexOf(hint.GetCard());
					opponentBoard.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(from.cards.GetRange(index, from.cards.Count - index), from, hint.GetDestination(), BoardChannel.MoveCardSource.PLAYER_INPUT));
				}
				else if (IsStuck(opponentBoard, opponent.Value))
				{
					Log("GameModal", opponent.Key.name + " is stuck with " + opponent.Key.gameData.score + " points");
					opponent.Key.gameData.SetStuck(true);
				}
				else if (opponentBoard.pileDraw.GetCardsCount() > 0)
				{
					opponentBoard.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(opponentBoard.pileDraw.GetLastCard(), opponentBoard.pileDraw, opponentBoard.pileDiscard, BoardChannel.MoveCardSource.PLAYER_INPUT));
				}
				else
				{
					opponentBoard.myBus.Publish(new BoardChannel.DeckReset(BoardChannel.MoveCardSource.PLAYER_INPUT, true));
				}
			}
		}

		/// <summary>
		/// Every card of the local board lies face up on the tableau or a foundation.
		/// </summary>
		private bool IsAllFaceUp()
		{
			if (board.pileDraw.GetCardsCount() > 0 || board.pileDiscard.GetCardsCount() > 0)
			{
				return false;
			}
			foreach (CardPileModel pile in board.pilesTableau)
			{
				foreach (Card card in pile.cards)
				{
					if (card.IsFaceDown())
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Flies a tableau card that its foundation takes there, and the next one when it has landed,
		/// until the board is cleared; false when no card could go.
		/// </summary>
		private bool SendNextCardToFoundation()
		{
			if (!running)
			{
				return false;
			}
			foreach (CardPileModel pile in board.pilesTableau)
			{
				Card card = pile.GetLastCard();
				if (card != null && !card.hasViewInTransit && board.cardRules.CanAddCards(card, board.pileFoundations[card.Suit]))
				{
					board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPileWithAnimation(card, pile, board.pileFoundations[card.Suit], BoardChannel.MoveCardSource.AUTO_END, moved => SendNextCardToFoundation(), false));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The local player trailing the best opponent makes the magic button call for attention.
		/// </summary>
		private void AtScoreUpdate(BoardChannel.ScoreUpdateEvent e)
		{
			bool nowBehind = false;
			foreach (Player player in players)
			{
				nowBehind = nowBehind || (player != localPlayer && player.gameData.score > localPlayer.gameData.score);
			}
			if (nowBehind != behind)
			{
				behind = nowBehind;
				EventBus.Instance.Publish(new BoardChannel.AnimateBeingBehind(behind));
			}
		}

		/// <summary>
		/// Back on top after the narrow-loss offer (shown or not), the game goes on if its time was
		/// bought, and otherwise ends as it would have.
		/// </summary>
		private void AtCurrentModalChanged(SlotChannel.CurrentModalChanged e)
		{
			topModal = e.modalVM;
			UpdatePause();
			if (offeringNarrowLoss && topModal == myModalView)
			{
				offeringNarrowLoss = false;
				classicManager.SetGameResultBeforeEnd(null);
				if (narrowLossBought)
				{
					localPlayer.gameData.SetStuck(false);
				}
				else
				{
					FinishGame(CreateResult(false));
				}
			}
		}

		private void UpdatePause()
		{
			bool shouldPause = running && topModal != myModalView;
			if (shouldPause != paused)
			{
				paused = shouldPause;
				if (paused)
					EventBus.Instance.Publish(new GameChannel.PauseGame());
				else
					EventBus.Instance.Publish(new GameChannel.ResumeGame());
			}
		}

		private void EndGame(bool forfeit)
		{
			if (!running || offeringNarrowLoss)
			{
				return;
			}
			IEndGameResult result = CreateResult(forfeit);
			if (!forfeit && classicManager != null && result.IsAnyLose())
			{
				// Its node decides whether the offer shows, from the result the game would end with.
				offeringNarrowLoss = true;
				narrowLossBought = false;
				classicManager.SetGameResultBeforeEnd(result);
				EventBus.Instance.Publish(new NavigationChannel.Open(new MHNavigationChannel.NarrowLossShopScreen(Manager.ScreenType.Modal)));
				return;
			}
			FinishGame(result);
		}

		private void FinishGame(IEndGameResult result)
		{
			running = false;
			Log("GameModal", "Game finished " + result.GetResult() + " with " + localPlayer.gameData.score + " points");
			EventBus.Instance.Publish(new GameChannel.TheGameHasFinished(result));
			StopGame();
		}

		private IEndGameResult CreateResult(bool forfeit)
		{
			switch (tournament.GetTournamentType())
			{
				case TournamentType.SinglePlayer:
					return new EndGameResultSinglePlayer(localPlayer, forfeit);
				case TournamentType.Tower:
					return new EndGameResultTower(localPlayer, tournament.GetRoundNumber(), forfeit);
				default:
					return new EndGameResult(localPlayer, players, forfeit);
			}
		}

		private void StopGame()
		{
			if (!stopped && board != null)
			{
				EventBus.Instance.Publish(new GameChannel.BeforeStopGame());
				EventBus.Instance.Publish(new GameChannel.StopGame());
			}
		}

		/// <summary>
		/// Whoever stops the game, the views go back to their pools (unless they were destroyed with
		/// the modal) and the game's listeners are removed.
		/// </summary>
		private void AtStopGame(GameChannel.StopGame e)
		{
			stopped = true;
			running = false;
			if (!destroyed)
			{
				boardViewModel.ReleaseObjectsToPools();
				PoolManager.ReleaseObject(boardViewModel.gameObject);
			}
			EventBus.Instance.RemoveAllListeners(this);
			endGameManagerBus.RemoveAllListeners(this);
			foreach (Player player in players)
			{
				player.gameData.board.myBus.RemoveAllListeners(this);
			}
		}

		private void OnDestroy()
		{
			destroyed = true;
			StopGame();
		}
	}
}
