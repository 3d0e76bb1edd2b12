using System.Collections.Generic;
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Modals;
using Jalbelio.MHResources;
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
	/// another modal is on top of it.
	/// </summary>
	public class GameModalKlondike : MHBehaviour, IModalEventListener
	{
		private const int CARDS_PER_SUIT = 13;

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
		private Player localPlayer;
		private List<Player> players;
		private SolitaireBoardModel board;
		private HintStrategy hintStrategy;
		private IEventBus endGameManagerBus = new EventBus();
		private bool running, stopped, destroyed, paused, stuck, behind, boardChanged, endGameTimerStarted;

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
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, ev => tournament = ev.instance.tournamentModel);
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
				}
			}

			board = localPlayer.gameData.board;
			board.endGameManagerBus = endGameManagerBus;
			board.myBus.AddListener<BoardChannel.BoardGeneratedCards>(this, AtBoardGeneratedCards);
			board.myBus.AddListener<BoardChannel.AfterCardsReachedDestination>(this, e => boardChanged = true);
			board.myBus.AddListener<BoardChannel.DeckReset>(this, e => boardChanged = true);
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
				if (!stuck && IsStuck())
				{
					stuck = true;
					board.myBus.Publish(new BoardChannel.EnableNewGameButton());
				}
			}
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
		private bool IsStuck()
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

		private void AtCurrentModalChanged(SlotChannel.CurrentModalChanged e)
		{
			topModal = e.modalVM;
			UpdatePause();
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
			if (!running)
			{
				return;
			}
			running = false;
			IEndGameResult result = CreateResult(forfeit);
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
