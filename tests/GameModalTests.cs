/*
 * Plays the classic build's game modal through a test navigation flow. OpenGame maps the screen's
 * type name to its node, opens the screen, and keeps the modal, its board view and its board model
 * in fields that the other helpers read. Cards are named by short text such as "AC" or "10H" and
 * placed anywhere with Put. Drags and taps are sent as pointer events through ExecuteEvents.
 * Results are read from the model's pile map, the views' positions and parents, the tournament
 * events in heard, and the logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlraVex;
using HintPowerUp;
using Jalbelio.CardAnimations;
using Jalbelio.Events;
using Jalbelio.Modals;
using Jalbelio.Navigation;
using Jalbelio.SplitTests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static AlraVex.MHNavigationChannel;
using Object = UnityEngine.Object;

/// <summary>
/// The practice game played in the GameModal of the classic build, with taps and drags given as
/// Unity's input module would.
/// </summary>
public class GameModalTests : TournamentTest
{
	/// <summary>
	/// Set by OpenGame. Each test opens a game first, so C, V, Put and Ys can rely on these fields.
	/// </summary>
	GameModalKlondike game;
	SolitaireBoardViewModel view;
	SolitaireBoardModel board;

	void OpenPractice(Action<NavigationTests.TestFlow> moreScreens = null)
	{
		// The practice screen opens as a full Screen with PracticeGameNode. moreScreens adds nodes
		// before Setup, and the four kings and narrow loss tests use it.
		OpenGame(new PracticeGameScreen(Manager.ScreenType.Screen), new PracticeGameNode(), moreScreens);
	}

	/// <summary>
	/// The game modal opened by its screen's node, as the flow opens it.
	/// </summary>
	void OpenGame(MHScreen screen, Node node, Action<NavigationTests.TestFlow> moreScreens = null)
	{
		StartBuild(ConfigManager.ConfigBundles.DEV_CHA1);
		var flow = new NavigationTests.TestFlow();
		// The node is keyed by the screen's type name, the same name that Content uses below to
		// find the modal's content after one second of dealing.
		flow.nodes[screen.GetType().Name] = node;
		if (moreScreens != null) moreScreens(flow);
		Manager.Instance.Setup(flow);
		EventBus.Instance.Publish(new NavigationChannel.Open(screen));
		Run(1f);
		game = NavigationTests.Content<GameModalKlondike>(screen.GetType().Name);
		view = game.boardViewModel;
		board = view.getModel();
	}

	Card C(string text)
	{
		// Matches the value text plus the first letter of the suit's verbose name, so "AC" is the
		// ace of clubs and "10H" the ten of hearts. Single throws unless exactly one card matches.
		return board.cardModelToPileModel.Keys.Single(c => CardDebug.CardValueText[c.Value] + CardDebug.CardSuitVerbose[c.Suit][0] == text);
	}

	CardViewModel V(string text)
	{
		return view.cardModelToViewModel[C(text)];
	}

	// Puts the card on the pile whatever the rules say.
	void Put(Card card, CardPileModel pile)
	{
		// The move goes through the board bus from the card's current pile, so the pile map and
		// the views update as they do after any other move.
		board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(card, board.cardModelToPileModel[card], pile, BoardChannel.MoveCardSource.AUTO_END));
	}

	float[] Ys(CardPileModel pile)
	{
		// The local y of each card's view, in the pile's card order.
		return pile.cards.Select(c => view.cardModelToViewModel[c].transform.localPosition.y).ToArray();
	}

	static PointerEventData Pointer(Vector3 at)
	{
		return new PointerEventData(EventSystem.current) { position = new Vector2(at.x, at.y) };
	}

	static void Tap(GameObject go)
	{
		ExecuteEvents.Execute(go, Pointer(go.transform.position), ExecuteEvents.pointerClickHandler);
	}

	static void Drag(CardViewModel card, Vector3 to, Action whileDragging = null)
	{
		// Begins at the card, drags to the target and runs one short step so the shadow exists.
		// The drop itself happens at the end of the drag.
		ExecuteEvents.Execute(card.gameObject, Pointer(card.transform.position), ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(card.gameObject, Pointer(to), ExecuteEvents.dragHandler);
		Run(0.05f);
		if (whileDragging != null) whileDragging();
		ExecuteEvents.Execute(card.gameObject, Pointer(to), ExecuteEvents.endDragHandler);
	}

	Player Opponent
	{
		// The single non-local player of the practice match. Single throws if there is not exactly
		// one.
		get { return ((PracticeGameModel)Provided<BaseTournamentManager>().tournamentModel).GetPracticeMatch().players.Single(p => !p.isLocalPlayer); }
	}

	/// <summary>
	/// Every card but the black twos goes up on its foundation, ending with the kings; the twos
	/// lie alone on piles 0 and 1, with nothing left to move.
	/// </summary>
	void MakeStuck()
	{
		foreach (CardSuit suit in Enum.GetValues(typeof(CardSuit)))
			foreach (CardValue value in Enum.GetValues(typeof(CardValue)))
				if (value != CardValue.TWO || suit == CardSuit.HEART || suit == CardSuit.DIAMOND)
					Put(board.cardModelToPileModel.Keys.Single(c => c.Suit == suit && c.Value == value), board.pileFoundations[suit]);
		Put(C("2S"), board.pilesTableau[0]);
		Put(C("2C"), board.pilesTableau[1]);
	}

	string TimerText()
	{
		// GameObject.Find returns only active objects, so this throws once the timer is gone. For
		// that reason the end of the timer test checks the timer with Find alone.
		return GameObject.Find("EndGameTimer").transform.Find("Time").GetComponent<Text>().text;
	}

	[Fact]
	public void OpeningThePracticeGameDealsTheBoardIntoItsViewsLaidOutByPile()
	{
		OpenPractice();
		// Each of the 52 cards has its own view, and each pile view lists the same cards as its
		// model, in the same order.
		Assert.Equal(52, view.cardModelToViewModel.Values.Distinct().Count());
		foreach (var pair in view.pileModelToViewModel)
			Assert.Equal(pair.Key.cards, pair.Value.GetAllCardViews().Select(v => v.GetCard()));
		Assert.Same(view, Provided<Game>().userSolitaireBoardViewModel);

		// Face-down cards a tenth of a card apart, the open card below them; the deck is stacked.
		Assert.Equal(new float[] { 0, -20, -40, -60, -80, -100, -120 }, Ys(board.pilesTableau[6]));
		Assert.All(Ys(board.pileDraw), y => Assert.Equal(0, y));
		Assert.True(view.cardModelToViewModel[board.pileDraw.GetLastCard()].back.activeSelf);

		// Blocked face-up cards (two of a suit that do not stack) take a blocked step each, as the
		// tableau's own layout sets it (not left from the moving pile's).
		Tap(view.pileDrawView.gameObject);
		Run(0.5f);
		typeof(CardPileViewBehaviourPile).GetField("cardUpBlockedYOffsetPX", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
		// The first suit in the draw pile with two or more cards gives the pair, so both cards
		// land blocked on pile 1.
		List<Card> sameSuit = board.pileDraw.cards.GroupBy(c => c.Suit).First(g => g.Count() >= 2).Take(2).ToList();
		sameSuit.ForEach(c => Put(c, board.pilesTableau[1]));
		// Pile 1 starts with two cards at 0 and -20. Each blocked card then steps 60, to -80 and
		// -140, even with the moving pile's blocked offset set to 0 by reflection.
		Assert.Equal(new float[] { 0, -20, -80, -140 }, Ys(board.pilesTableau[1]));

		// A run of twelve open cards is too tall for the tableau: its steps shrink to fit.
		Put(board.pilesTableau[0].GetLastCard(), board.pileDiscard);
		foreach (string card in "KS QH JS 10H 9S 8H 7S 6H 5S 4H 3S 2H".Split(' '))
			Put(C(card), board.pilesTableau[0]);
		float[] run = Ys(board.pilesTableau[0]);
		Assert.Equal(-80, run[1]);
		// The first step stays at 80, and each of the other ten steps is 420/11 ≈ 38.18. The
		// twelfth card therefore sits near −80 − 381.82 = −461.82.
		Assert.Equal(-80 - 420f / 11 * 10, run[11], 2);

		// Closing the game forfeits it.
		Tap(NavigationTests.OpenModal("PracticeGameScreen").GetComponent<ModalViewModel>().closeButton.gameObject);
		Assert.Contains("round end 0 Forfeit", heard);
	}

	[Fact]
	public void TapsAndDragsMoveCardsByTheRulesWithTheirAnimation()
	{
		OpenPractice();
		Card drawn = board.pileDraw.GetLastCard();
		Tap(view.pileDrawView.gameObject);
		// After 0.1 seconds the drawn card is in transit inside a Moving pile. After 0.5 seconds
		// in all, it lies face up on the discard pile, under the discard's view.
		Run(0.1f);
		Assert.True(drawn.hasViewInTransit);
		Assert.Equal(CardPileType.Moving, view.cardModelToViewModel[drawn].GetComponentInParent<CardPileViewModel>().GetModel().pileType);
		Run(0.4f);
		Assert.Same(drawn, board.pileDiscard.GetLastCard());
		Assert.Same(view.pileDiscardView.transform, view.cardModelToViewModel[drawn].transform.parent);
		Assert.True(view.cardModelToViewModel[drawn].face.activeSelf);

		// A drag carries the card with its shadow and drops it where the rules allow.
		Put(C("8S"), board.pilesTableau[0]);
		// 8S, 7H and AC are laid on piles 0 to 2. The red seven may go on the black eight, while
		// the hearts foundation below refuses the clubs ace.
		Put(C("7H"), board.pilesTableau[1]);
		Put(C("AC"), board.pilesTableau[2]);
		CardPileViewModel pile0 = view.pileModelToViewModel[board.pilesTableau[0]];
		// The drag ends at the next free spot of pile 0. While it is held, exactly one shadow
		// exists at the card's position, and none remains after the drop.
		Drag(V("7H"), pile0.GetNextVisibleCardPosition(), () => {
			CardShadow shadow = Object.FindObjectsOfType<CardShadow>().Single();
			Assert.Equal(V("7H").transform.position, shadow.transform.position);
		});
		Run(0.5f);
		Assert.Same(board.pilesTableau[0], board.cardModelToPileModel[C("7H")]);
		Assert.Same(pile0.transform, V("7H").transform.parent);
		Assert.Empty(Object.FindObjectsOfType<CardShadow>());

		// A drop the rules refuse sends the card back.
		var failed = new List<Card>();
		board.myBus.AddListener<BoardChannel.TouchCardFailed>(this, e => failed.Add(e.card));
		// The local position is kept to check that the refused card returns to the same spot.
		Vector3 place = V("AC").transform.localPosition;
		Drag(V("AC"), view.pileFoundationsView[CardSuit.HEART].transform.position);
		Run(0.3f);
		Assert.Equal(new[] { C("AC") }, failed);
		Assert.Equal(place, V("AC").transform.localPosition);
		Assert.Same(board.pilesTableau[2], board.cardModelToPileModel[C("AC")]);

		// A tap sends the card to the first pile that takes it.
		Tap(V("AC").gameObject);
		Run(0.5f);
		Assert.Same(board.pileFoundations[CardSuit.CLUB], board.cardModelToPileModel[C("AC")]);
		// Sending the ace to its foundation scores one point, which shows in UserScore.
		Assert.Equal(1, User.gameData.score);
		Assert.Equal("1", GameObject.Find("UserScore").GetComponent<Text>().text);
	}

	[Fact]
	public void HintButtonLightsAsTheBoardAllowsAndAnimatesTheHint()
	{
		// This split-test value keeps the button from being lit at all times, so its light follows
		// the board. The ace put on pile 2 gives the board a move.
		new SplitTestsManager(SimpleJSON.JSON.Parse("{\"hint_button_always_highlighted\": \"FALSE\"}").AsObject);
		OpenPractice();
		HintButton hint = game.GetComponentInChildren<HintButton>();
		Put(C("AC"), board.pilesTableau[2]);
		Assert.True(hint.lighted);
		// While a card flies to a foundation, the hint is dark and not interactable; it can be
		// used again once the flight ends.
		board.myBus.Publish(new BoardChannel.SendToFoundationAnimationStarted());
		Assert.False(hint.lighted);
		Assert.False(hint.GetComponent<Button>().interactable);
		board.myBus.Publish(new BoardChannel.SendToFoundationAnimationFinished());
		Assert.True(hint.GetComponent<Button>().interactable);

		// The hinted card shakes, then a clone of it slides to the target.
		Tap(hint.gameObject);
		// The hint's timeline: by 0.5 seconds the ace is highlighted, and by 1.1 seconds a clone
		// of it moves in a Moving pile. By 2.7 seconds the clone is inactive and the clubs
		// foundation is highlighted.
		Run(0.5f);
		Assert.Equal(CardHighlight.HIGHLIGHTED, C("AC").highlight);
		Run(0.6f);
		CardViewModel clone = Object.FindObjectsOfType<CardViewModel>().Single(v => v.GetCard() != null && v.GetCard().ToString() == "A Clubs" && v.GetCard() != C("AC"));
		Assert.Equal(CardPileType.Moving, clone.GetComponentInParent<CardPileViewModel>().GetModel().pileType);
		Run(1.6f);
		Assert.False(clone.gameObject.activeInHierarchy);
		Assert.Equal(PileHighlight.HIGHLIGHTED, board.pileFoundations[CardSuit.CLUB].highlight);

		// The deck reset and the magic button shake above the board, then go back.
		foreach (Hint other in new[] { Hint.GetDeckResetHint(board.pileDraw), Hint.GetMagicHint() })
		{
			// The magic hint shakes the magic button, and the deck reset hint shakes the deck
			// reset object. Each is lifted into AnimationLayer and then returns to its parent at
			// scale one.
			GameObject shaken = other.GetHintType() == HintType.Magic ? game.magicButton : view.deckResetGO;
			Transform parent = shaken.transform.parent;
			board.myBus.Publish(new BoardChannel.HintAnimationRequestEvent(other));
			Run(0.3f);
			Assert.Equal("AnimationLayer", shaken.transform.parent.name);
			Run(1f);
			Assert.Same(parent, shaken.transform.parent);
			Assert.Equal(Vector3.one, shaken.transform.localScale);
		}
		Assert.Equal(PileHighlight.HIGHLIGHTED, board.pileDraw.highlight);
	}

	[Fact]
	public void MagicButtonShowsTheBalanceSendsTheLowestBlockedCardAndGreysOut()
	{
		OpenPractice();
		MagicButton magic = game.GetComponentInChildren<MagicButton>();
		int balance = 0;
		// Publishes the currency request and returns whatever its callback has set by the time
		// Publish returns.
		Func<int> Balance = () => { EventBus.Instance.Publish(new Jalbelio.Currencies.CurrenciesChannel.GetAvailableCurrency<Jalbelio.Currencies.Currency.Magic>(m => balance = m)); return balance; };
		int before = Balance();
		Assert.Equal(before.ToString(), magic.magicQuantityText.text);

		List<Card> blocked = board.pilesTableau.SelectMany(p => p.GetBlockedCards()).ToList();
		// The lowest value among all blocked tableau cards, taking the first in pile order when
		// values tie.
		Card lowest = blocked.First(c => c.Value == blocked.Min(b => b.Value));
		Tap(magic.gameObject);
		Run(0.2f);
		Assert.True(magic.movingStar.activeSelf);
		Assert.Equal("AnimationLayer", magic.movingStar.transform.parent.name);
		Run(2f);
		// After the star's flight, the card is face up on its foundation or on the discard. One
		// magic is spent, and the button's text shows the new balance.
		Assert.Contains(board.cardModelToPileModel[lowest], new CardPileModel[] { board.pileFoundations[lowest.Suit], board.pileDiscard });
		Assert.True(lowest.IsFaceUp());
		Assert.Equal(before - 1, Balance());
		Assert.Equal((before - 1).ToString(), magic.magicQuantityText.text);

		// Trailing the opponent makes the button sparkle.
		Opponent.gameData.SetPlayerScore(5);
		// The score event carries the opponent's new 5 points, and within 2.1 seconds the first
		// sparkle plays.
		Opponent.gameData.board.myBus.Publish(new BoardChannel.ScoreUpdateEvent(5, 5, Opponent));
		Run(2.1f);
		Assert.True(magic.animatedBeingBehindSparkles[0].isPlaying);

		// With no blocked card left the button greys out.
		foreach (Card card in board.pilesTableau.SelectMany(p => p.GetBlockedCards()).ToList())
			Put(card, board.pileDiscard);
		// With every blocked card on the discard, magic has nothing left to send. The button turns
		// non-interactable and shows the disabled sprite.
		Assert.False(magic.GetComponent<Button>().interactable);
		Assert.Equal("magic_quantity_disabled", magic.magicQuantityBackgroundImage.sprite.name);

		// Enabled again, it sparkles again.
		magic.animatedBeingBehindSparkles[0].Stop();
		// The sparkle is stopped first, to show that the Enabled state restarts it within 3.1
		// seconds.
		board.myBus.Publish(new BoardChannel.MagicStateEvent(MagicPowerUp.MagicState.Enabled));
		Run(3.1f);
		Assert.True(magic.animatedBeingBehindSparkles[0].isPlaying);
	}

	[Fact]
	public void ClosingTheGameWhileTheMagicStarFliesPutsTheStarBack()
	{
		OpenPractice();
		MagicButton magic = game.GetComponentInChildren<MagicButton>();
		Tap(magic.gameObject);
		Run(0.2f);
		// The close comes 0.2 seconds into the star's flight. The star is hidden and put back
		// under the button.
		Tap(NavigationTests.OpenModal("PracticeGameScreen").GetComponent<ModalViewModel>().closeButton.gameObject);
		Assert.Contains("round end 0 Forfeit", heard);
		Assert.False(magic.movingStar.activeSelf);
		Assert.Same(magic.transform, magic.movingStar.transform.parent);
	}

	[Fact]
	public void StuckBoardShowsTheNewGameButtonAndTheEndGameTimerRunsOut()
	{
		OpenPractice();
		MakeStuck();
		Run(0.1f);
		Assert.True(GameObject.Find("NewGameButton").activeInHierarchy);

		// The opponent gives up: the user has three minutes, warned 20 seconds in.
		bool warned = false;
		board.endGameManagerBus.AddListener<BoardChannel.Elapsed20SecondsTimer>(this, e => warned = true);
		// Marking the opponent stuck starts the user's timer. It shows 3:00 after 0.6 seconds, and
		// the 20-second event fires within the next 20.1 seconds.
		Opponent.gameData.SetStuck(true);
		Run(0.6f);
		Assert.Equal("3:00", TimerText());
		Run(20.1f);
		Assert.True(warned);

		// The timer waits while another modal is over the game.
		string shown = TimerText();
		// A null current modal pauses the timer for five seconds. Making the game's own modal
		// current again lets the timer run.
		EventBus.Instance.Publish(new SlotChannel.CurrentModalChanged(null));
		Run(5f);
		Assert.Equal(shown, TimerText());
		EventBus.Instance.Publish(new SlotChannel.CurrentModalChanged(NavigationTests.OpenModal("PracticeGameScreen").GetComponent<ModalViewModel>()));
		Run(2f);
		Assert.NotEqual(shown, TimerText());

		// Narrow-loss minutes are added, up to three minutes; at zero the game ends.
		board.myBus.Publish(new BoardChannel.StartNarrowLossTimer(1));
		// With well over two minutes left, adding one minute is capped at 3:00. After 100 seconds
		// more the timer is near 1:20, and one added minute brings it to 2:20.
		Run(0.6f);
		Assert.Equal("3:00", TimerText());
		Run(100f);
		board.myBus.Publish(new BoardChannel.StartNarrowLossTimer(1));
		Run(0.6f);
		Assert.Equal("2:20", TimerText());
		// 180 seconds run the timer out. The round ends as Won4K, the timer is gone, the board
		// view is inactive, and no foundation view holds a card.
		Run(180f);
		Assert.Contains("round end 0 Won4K", heard);
		Assert.Null(GameObject.Find("EndGameTimer"));
		Assert.False(view.gameObject.activeInHierarchy);
		Assert.All(view.pileFoundationsView.Values, pile => Assert.Equal(0, pile.GetCardViewCount()));
	}

	[Fact]
	public void FourKingsModalPlaysALayoutWithoutRepeatsAndFinishesByItself()
	{
		OpenPractice(flow => {
			// The four kings screen gets its node, and GameEndMetaScreen, which has no node, is
			// mapped to it. The end of the stuck game therefore opens the four kings modal.
			flow.nodes["FourKingsAnimationScreen"] = new FourKingsAnimationNode();
			flow.nodes["GameEndMetaScreen"] = null;
			flow.screens["GameEndMetaScreen"] = new MHScreen[] { new FourKingsAnimationScreen(Manager.ScreenType.Modal) };
		});
		MakeStuck();
		Run(0.1f);
		Tap(GameObject.Find("NewGameButton"));
		Run(0.1f);
		Assert.Contains("round end 0 Won4K", heard);

		var layouts = new List<string>();
		for (int play = 0; play < 2; play++)
		{
			if (play == 1)
				EventBus.Instance.Publish(new NavigationChannel.Open(new FourKingsAnimationScreen(Manager.ScreenType.Modal)));
			Run(0.1f);
			// A tap on the overlay doubles the speed: the kings are in place in 0.65 seconds.
			Tap(NavigationTests.OpenModal("FourKingsAnimationScreen").GetComponent<ModalViewModel>().overlay.gameObject);
			Run(0.7f);
			// The spade king's x picks the layout: beyond 2 it is the row layout, otherwise the
			// fan. Its position must equal that layout's data.
			Card3D king = Object.FindObjectsOfType<Card3D>().Single(c => c.suit == CardSuit.SPADE && c.value == CardValue.KING);
			Card3DAnimationObject layout = Resources.Load<Card3DAnimationObject>(king.transform.localPosition.x > 2 ? "4kingsAnimation/LayoutRow" : "4kingsAnimation/LayoutFan");
			Assert.Equal(layout.GetCardData(CardSuit.SPADE, CardValue.KING).GetPosition(), king.transform.localPosition);
			layouts.Add(layout.name);
			Run(5f);
			Assert.Empty(Object.FindObjectsOfType<FourKingsAnimationModal>());
			Assert.Empty(Object.FindObjectsOfType<Card3D>());
		}
		// The two plays use different layouts, and after five seconds each modal and its 3D cards
		// are gone.
		Assert.Equal(2, layouts.Distinct().Count());

		// An index drawn for a modal with two players is drawn anew for this one's single player.
		typeof(FourKingsAnimationModal).GetField("randomIndexList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<Vector2> { new Vector2(1, 0) });
		EventBus.Instance.Publish(new NavigationChannel.Open(new FourKingsAnimationScreen(Manager.ScreenType.Modal)));
		Run(0.1f);
		Assert.NotEmpty(Object.FindObjectsOfType<Card3D>());
	}

	[Fact]
	public void TestPlayModelPlaysItsSequenceWhenTheBoardIsReady()
	{
		// The auto-player exists before the game opens and starts once the board is ready. Its
		// first move sends pile 1's top card to the foundation, and within 12 seconds it uses the
		// deck three times.
		new GameObject("AutoPlay").AddComponent<TestSolitaireBoardPlayModel>();
		OpenPractice();
		Card first = board.pilesTableau[1].GetLastCard();
		Run(12f);
		Assert.Contains("[AUTO PLAY] Moving " + first + " to foundation", logs);
		Assert.Equal(3, logs.Count(l => l == "[AUTO PLAY] Deck"));
	}

	Player RoundOpponent()
	{
		// The single non-local player of the round's local match; the cast requires a
		// TournamentModel.
		return ((TournamentModel)Provided<BaseTournamentManager>().tournamentModel).GetLocalMatch().players.Single(p => !p.isLocalPlayer);
	}

	[Fact]
	public void OpponentsPlayTheirBoardsAndTheFinishOfOneStartsTheTimerThatEndsTheRound()
	{
		OpenGame(new TournamentRoundScreen(Manager.ScreenType.Screen), new GameNode());
		Player opponent = RoundOpponent();
		User.SetLevel(6, false);
		// The user draws once. For the next 30 seconds the opponent scores, while no end timer
		// shows.
		Tap(view.pileDrawView.gameObject);
		Run(30f);
		Assert.True(opponent.gameData.score > 0);
		Assert.Null(GameObject.Find("EndGameTimer"));
		// Waits in five-second steps until the opponent is stuck or has scored 52. The opponent's
		// finish starts the timer, which ends the round as Lost after 180 seconds.
		while (!opponent.gameData.isStuck && opponent.gameData.score < 52)
			Run(5f);
		Run(0.6f);
		Assert.True(GameObject.Find("EndGameTimer").activeInHierarchy);
		Run(180f);
		var result = (EndGameResult)Provided<BaseTournamentManager>().GetGameResult();
		Assert.Equal(ResultType.Lost, result.GetResult());
		// The recorded loss difference is the opponent's score minus the user's.
		Assert.Equal(opponent.gameData.score - User.gameData.score, result.GetLossPointDifference());
		Assert.Contains("round end 0 Lost", heard);
	}

	[Fact]
	public void AnOpenBoardWithAnEmptyDeckFinishesByItselfOneSilentCardAtATime()
	{
		OpenPractice();
		// Ace to ten on the foundations, each suit's king, queen and jack on a pile of its own.
		foreach (Card card in board.cardModelToPileModel.Keys.OrderBy(c => c.Value > CardValue.TEN ? 100 - (int)c.Value : (int)c.Value).ToList())
			Put(card, card.Value > CardValue.TEN ? board.pilesTableau[(int)card.Suit] : board.pileFoundations[card.Suit]);
		// The sort above puts aces to tens first by value, then the higher cards by 100 minus
		// value, so kings come before queens and queens before jacks. Each face card goes to the
		// tableau pile indexed by its suit.
		var sources = new List<BoardChannel.MoveCardSource>();
		board.myBus.AddListener<BoardChannel.MoveCardsFromPileToPile>(this, e => sources.Add(e.moveCardSource));
		// With nothing else left, the board finishes by itself. Only one card is in transit at a
		// time, all 12 moves are AUTO_END, and the score reaches 52.
		Run(0.1f);
		Assert.Equal(1, board.cardModelToPileModel.Keys.Count(c => c.hasViewInTransit));
		Run(5f);
		Assert.Equal(Enumerable.Repeat(BoardChannel.MoveCardSource.AUTO_END, 12), sources);
		Assert.Equal(52, User.gameData.score);
		Assert.Contains("round end 0 Won4K", heard);
	}

	[Fact]
	public void AHintIsDarkWhileACardFliesToItsFoundation()
	{
		new SplitTestsManager(SimpleJSON.JSON.Parse("{\"hint_button_always_highlighted\": \"FALSE\"}").AsObject);
		OpenPractice();
		HintButton hint = game.GetComponentInChildren<HintButton>();
		Put(C("AC"), board.pilesTableau[2]);
		Put(C("AD"), board.pilesTableau[3]);
		Tap(V("AC").gameObject);
		// While the ace flies, the hint is dark. Once the ace lands on the clubs foundation, the
		// ace of diamonds still gives a move and the hint is lit.
		Run(0.1f);
		Assert.False(hint.lighted);
		Run(0.4f);
		Assert.Same(board.pileFoundations[CardSuit.CLUB], board.cardModelToPileModel[C("AC")]);
		Assert.True(hint.lighted);

		// A split-test reply arriving during the game hides the button.
		new SplitTestsManager(SimpleJSON.JSON.Parse("{\"hint_button_available\": \"FALSE\"}").AsObject);
		Assert.False(hint.gameObject.activeSelf);
	}

	/// <summary>
	/// With no magic left, the debug menu's narrow loss: the opponent 20, the user 19, and the user
	/// gives up.
	/// </summary>
	void LoseNarrowly(GameObject menu)
	{
		// Adds minus the current balance, leaving zero magic.
		CurrencyTests.Add<Jalbelio.Currencies.Currency.Magic>(-CurrencyTests.Balance<Jalbelio.Currencies.Currency.Magic>());
		DebugMenuTests.Click(menu, "Open narrow loss shop");
		Run(1f);
	}

	[Fact]
	public void ANarrowLossWithoutMagicOpensTheShopWhichUnpaidEndsTheGameAndPaidLetsItGoOn()
	{
		GameObject menu = DebugMenuTests.NewMenu();
		new GameObject("Debug").AddComponent<DebugShops>();
		OpenGame(new TournamentRoundScreen(Manager.ScreenType.Screen), new GameNode(), flow => flow.nodes["NarrowLossShopScreen"] = new NarrowLossShopNode());
		// The menu is opened and its Shops submenu entered once. LoseNarrowly then clicks the
		// narrow loss entry there for both losses.
		DebugMenuTests.Swipe(menu);
		DebugMenuTests.Click(menu, "Shops");
		LoseNarrowly(menu);
		Assert.DoesNotContain("round end 0 Lost", heard);
		var shop = NavigationTests.Content<NarrowLossShopModal>("NarrowLossShopScreen");
		// Buying without a purchase set to be paid ends the round as Lost.
		Tap(shop.buyButton);
		Run(0.5f);
		Assert.Contains("round end 0 Lost", heard);

		// The round screen is opened again for a second narrow loss.
		EventBus.Instance.Publish(new NavigationChannel.Open(new TournamentRoundScreen(Manager.ScreenType.Screen)));
		Run(1f);
		LoseNarrowly(menu);
		shop = NavigationTests.Content<NarrowLossShopModal>("NarrowLossShopScreen");
		// This purchase is set to be paid. The shop is destroyed, five magic are added, and the
		// timer restarts at 3:00 and runs down to 2:50 in ten seconds. The round is not lost a
		// second time.
		Billing.BillingStore.PayNextPurchase("local.solitaire.5_magic_0.99_time_3");
		Tap(shop.buyButton);
		Run(0.5f);
		// Unity's == reports a destroyed object as null, which Assert.Null would not detect.
		Assert.True(shop == null);
		Assert.Equal(5, CurrencyTests.Balance<Jalbelio.Currencies.Currency.Magic>());
		Assert.Equal("3:00", TimerText());
		Assert.False(User.gameData.isStuck);
		Run(10f);
		Assert.Equal("2:50", TimerText());
		Assert.Single(heard, "round end 0 Lost");
		Assert.Single(logs, l => l.StartsWith("ShopModel AtPurchaseEnd success"));
	}
}
