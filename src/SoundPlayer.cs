/*
 * Turns game, board, tournament, currency, purchase and UI events into playback requests that it
 * publishes on a sound manager's bus. Start waits one frame, then Init waits for the sound manager
 * provider event. That handler stores the manager's bus, optionally pre-registers every clip,
 * subscribes the global handlers and then announces this player as a provider. A game start event
 * attaches board handlers to the board buses and score handlers to opponent buses, and a stop
 * event removes them. Every sound is keyed by its SoundName text, and PlayThrottled drops repeats
 * within 0.2 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlraVex;
using Jalbelio.Base;
using Jalbelio.BoardMessages;
using Jalbelio.Currencies;
using Jalbelio.Events;
using Jalbelio.VersusSolitaire;
using UnityEngine;

public class SoundPlayer : MHBehaviour
{
	/// <summary>
	/// Member names double as clip keys through ToString, so renaming a member changes the key sent
	/// to the sound manager.
	/// </summary>
	public enum SoundName
	{
		ButtonPush,
		CardDraw,
		PlaceCard,
		ScorePoint,
		OpponenetScorePoint,
		Win,
		Lose,
		Draw,
		Hint,
		Undo,
		Magic,
		EndRoundAnimationIn,
		EndRoundAnimationOut,
		MagicAttractAnimation,
		FourKings,
		FlipDeck,
		Countdown,
		CountdownGo,
		WinTournament,
		PurchaseSuccessful,
		MagicGoesInInventory,
		WrongCardMove,
		ClearCooldownWithMagic,
		Error,
		Popup,
		LosePoint
	}

	/// <summary>
	/// When true, each clip is registered just before it is played; when false, LoadDefaultSounds
	/// registers every mapped clip once at startup.
	/// </summary>
	public bool loadOnDemand = true;

	/// <summary>
	/// Maps each name to the path sent when it is registered. MagicAttractAnimation,
	/// PurchaseSuccessful and Popup have no entry, so they are never registered here and are played
	/// by name only.
	/// </summary>
	private Dictionary<SoundName, string> soundPathDictionary = new Dictionary<SoundName, string>
	{
		{
			SoundName.ButtonPush,
			"button_push"
		},
		{
			SoundName.CardDraw,
			"draw_card"
		},
		{
			SoundName.PlaceCard,
			"place_card"
		},
		{
			SoundName.ScorePoint,
			"score_point"
		},
		{
			SoundName.OpponenetScorePoint,
			"opponent_score_point"
		},
		{
			SoundName.Win,
			"win"
		},
		{
			SoundName.Lose,
			"lose"
		},
		{
			SoundName.Draw,
			"draw"
		},
		{
			SoundName.Hint,
			"hint"
		},
		{
			SoundName.Undo,
			"undo"
		},
		{
			SoundName.Magic,
			"magic"
		},
		{
			SoundName.EndRoundAnimationIn,
			"end_round_animation_in"
		},
		{
			SoundName.EndRoundAnimationOut,
			"end_round_animation_out"
		},
		{
			SoundName.MagicGoesInInventory,
			"magic_goes_in_inventory"
		},
		{
			SoundName.FlipDeck,
			"shuffle_cards"
		},
		{
			SoundName.Countdown,
			"321 numbers"
		},
		{
			SoundName.CountdownGo,
			"321_go"
		},
		{
			SoundName.WinTournament,
			"win_tournament"
		},
		{
			SoundName.WrongCardMove,
			"wrong_card_move"
		},
		{
			SoundName.ClearCooldownWithMagic,
			"clear_cooldown_with_magic"
		},
		{
			SoundName.Error,
			"error"
		},
		{
			SoundName.FourKings,
			"4_kings"
		},
		{
			SoundName.LosePoint,
			"lose_point"
		}
	};

	/// <summary>
	/// Wait before the first countdown tick for any tournament type other than StartAndWin.
	/// </summary>
	private float gameStartCountdownInitialDelay = 6.275f;

	/// <summary>
	/// Wait used instead when the tournament type is StartAndWin.
	/// </summary>
	private float PRACTICE_GAME_START_COUNTDOWN_INITIAL_DELAY = 4.775f;

	/// <summary>
	/// Gap after each of the three ticks, including the gap before the final go sound.
	/// </summary>
	private float gameStartCountdownDelayBetweenTicks = 0.9f;

	/// <summary>
	/// Stays null until the sound manager provider event arrives; Play, StopSound and RegisterSound
	/// publish on it, so they can only run after Init's handler.
	/// </summary>
	private IEventBus soundManagerBus;

	/// <summary>
	/// Buses of the boards whose moves and messages make sounds: one from GameChannel.StartGame,
	/// two (bottom then top) for versus, and null after a stop.
	/// </summary>
	private List<IEventBus> boardBus;

	/// <summary>
	/// Buses that only feed score sounds; filled from the game's player list and left empty in
	/// versus.
	/// </summary>
	private List<IEventBus> opponentsEventBus;

	/// <summary>
	/// True between a start event and a stop event; lets magic spent outside a game play its own
	/// sound.
	/// </summary>
	private bool isInGame;

	/// <summary>
	/// One flag shared by every throttled name, so a throttled CardDraw also blocks a WrongCardMove
	/// for its 0.2 seconds.
	/// </summary>
	private bool playingThrottledSound;

	/// <summary>
	/// Hides the base Start but calls it first, then defers Init by one frame through a coroutine.
	/// </summary>
	private new void Start()
	{
		base.Start();
		StartCoroutine(InitDelayed());
	}

	private IEnumerator InitDelayed()
	{
		yield return null;
		Init();
	}

	private void Init()
	{
		// Nothing else is set up until this event arrives. The bus is stored before clips are
		// registered and handlers subscribed, because registration and every handler publish on
		// it; this player announces itself only once it is fully wired.
		EventBus.Instance.AddListener(this, delegate(StickyChannel.ProviderRequestAsync<SoundManager> ev)
		{
			soundManagerBus = ev.instance.soundBus;
			LoadDefaultSounds();
			AddListeners();
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<SoundPlayer>(this));
		});
	}

	private void LoadDefaultSounds()
	{
		// Skipped in on-demand mode, where Play registers each clip as it is used.
		if (!loadOnDemand)
		{
			foreach (KeyValuePair<SoundName, string> item in soundPathDictionary)
			{
				RegisterSound(item.Key, item.Value);
			}
		}
	}

	private void RegisterSound(SoundName soundName, string path)
	{
		// The enum name is the clip key, the same string Play and StopSound send, so all three
		// requests refer to one clip.
		soundManagerBus.Publish(new SoundChannel.RegisterSoundClip(soundName.ToString(), path));
	}

	/// <summary>
	/// Virtual so a subclass can change which global events it hears. All of these are on the
	/// inherited eventBus; per-game board handlers are added separately by AddGameEventListeners.
	/// </summary>
	protected virtual void AddListeners()
	{
		eventBus.AddListener(this, delegate(SoundChannel.ButtonClickSoundEvent e)
		{
			AtButtonClick(e);
		});
		eventBus.AddListener(this, delegate(ModalChannel.AtModalTouchClose e)
		{
			AtModalTouchClose(e);
		});
		eventBus.AddListener(this, delegate(BoardChannel.AnimateBeingBehind e)
		{
			AtBeingBehind(e);
		});
		eventBus.AddListener(this, delegate(DRADAFEN.IAPChannel.PurchaseEnd e)
		{
			AtPurchaseEnd(e);
		});
		eventBus.AddListener(this, delegate(GameChannel.TheGameHasFinished e)
		{
			AtGameHasFinished(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.GameResultsModalAnimationInStarted e)
		{
			AtResultsModalAnimationInStarted(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.GameResultsModalAnimationOutStarted e)
		{
			AtResultModalAnimationOutStarted(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.GameStartModalAnimationInStarted e)
		{
			AtGameStartModalAnimationInStarted(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.GameStartModalAnimationOutStarted e)
		{
			AtGameStartModalAnimationOutStarted(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.GameResultsModalScoreAnimationStarted e)
		{
			AtResultsModalScoreAnimationStarted(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.TournamentTreeCupAnimationStarted e)
		{
			AtTournamentTreeCupAnimationStarted(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.GameCountdownStarted e)
		{
			AtGameCountdownStarted(e);
		});
		eventBus.AddListener(this, delegate(TournamentChannel.ShopHelpBubbleClicked e)
		{
			AtShopPupUp(e);
		});
		eventBus.AddListener(this, delegate(GameChannel.StartGame e)
		{
			AtGameStart(e);
		});
		eventBus.AddListener(this, delegate(GameVersusChannel.StartGame e)
		{
			AtGameStartVersus(e);
		});
		eventBus.AddListener(this, delegate(GameChannel.StopGame e)
		{
			AtGameEnd(e);
		});
		eventBus.AddListener(this, delegate(VolumeEventChannel.SoundButtonPressed e)
		{
			AtVolumeButtonEvent(e);
		});
		eventBus.AddListener(this, delegate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.Magic> e)
		{
			AtMagicQuantityUpdate(e);
		});
		eventBus.AddListener(this, delegate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.TournamentWithoutCooldown> e)
		{
			AtTWCDQuantityUpdate(e);
		});
		eventBus.AddListener(this, delegate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.Coins> e)
		{
			AtCoinQuantityUpdate(e);
		});
		eventBus.AddListener(this, delegate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.Diamonds> e)
		{
			AtDiamondsQuantityUpdate(e);
		});
		eventBus.AddListener(this, delegate(FTUENavigationChannel.FTUEPageChangeStarted e)
		{
			AtFTUEPageChangeStarted(e);
		});
	}

	private void RemoveListeners()
	{
		// Checked because the sound manager bus is assigned only once the provider event has
		// arrived.
		if (soundManagerBus != null)
		{
			soundManagerBus.RemoveAllListeners(this);
		}
		eventBus.RemoveAllListeners(this);
	}

	/// <summary>
	/// The four-kings variants share the plain win or lose clip; any other result value plays
	/// nothing.
	/// </summary>
	private void PlayGameResultAudioClip(ResultType resultType)
	{
		switch (resultType)
		{
		case ResultType.Won:
		case ResultType.Won4K:
			Play(SoundName.Win);
			break;
		case ResultType.Lost:
		case ResultType.Lost4K:
			Play(SoundName.Lose);
			break;
		case ResultType.Draw:
			Play(SoundName.Draw);
			break;
		}
	}

	/// <summary>
	/// The defaults give a one-second rhythm with no lead-in.
	/// </summary>
	private void Play321Sequence(float initialDelay = 0f, float delayBetweenTicks = 1f)
	{
		StartCoroutine(Play321SequenceCoroutine(initialDelay, delayBetweenTicks));
	}

	private IEnumerator Play321SequenceCoroutine(float initialDelay, float delayBetweenTicks)
	{
		// Timeline: the lead-in, then three Countdown ticks each followed by the gap, then
		// CountdownGo. With 6.275 and 0.9 the ticks fall at 6.275, 7.175 and 8.075 seconds and the
		// go sound at 8.975.
		yield return new WaitForSeconds(initialDelay);
		for (int i = 0; i < 3; i++)
		{
			Play(SoundName.Countdown);
			yield return new WaitForSeconds(delayBetweenTicks);
		}
		Play(SoundName.CountdownGo);
	}

	private void AtTournamentEnd(TournamentChannel.TournamentEnded e)
	{
		// Only a user win plays a sound; a loss is silent.
		if (e.userWon)
		{
			Play(SoundName.WinTournament);
		}
	}

	private void AtPurchaseEnd(DRADAFEN.IAPChannel.PurchaseEnd e)
	{
		// Only a canceled or failed purchase is audible, with the Error clip; success, skippedFlow
		// and notValid play nothing.
		switch (e.result)
		{
		case DRADAFEN.PurchaseResult.skippedFlow:
		case DRADAFEN.PurchaseResult.notValid:
		case DRADAFEN.PurchaseResult.success:
			break;
		case DRADAFEN.PurchaseResult.canceled:
		case DRADAFEN.PurchaseResult.failed:
			Play(SoundName.Error);
			break;
		}
	}

	private void AtGameStart(GameChannel.StartGame e)
	{
		// The lists are rebuilt on every start, replacing any earlier game's references.
		isInGame = true;
		boardBus = new List<IEventBus>(1);
		boardBus.Add(e.boardBus);
		opponentsEventBus = new List<IEventBus>();
		// Every player in e.players gets a score-only listener on its board bus.
		for (int i = 0; i < e.players.Count; i++)
		{
			opponentsEventBus.Add(e.players[i].gameData.board.myBus);
		}
		AddGameEventListeners();
	}

	private void AtGameStartVersus(GameVersusChannel.StartGame e)
	{
		isInGame = true;
		// Both versus boards get the full board handlers, and the opponent list stays empty, so no
		// score-only listeners are added.
		boardBus = new List<IEventBus>(2);
		boardBus.Add(e.user_bottom.gameData.board.myBus);
		boardBus.Add(e.user_top.gameData.board.myBus);
		opponentsEventBus = new List<IEventBus>();
		AddGameEventListeners();
	}

	private void AtGameEnd(GameChannel.StopGame e)
	{
		// Also stops MagicAttractAnimation, which AtBeingBehind starts with loop set.
		isInGame = false;
		RemoveGameEventListeners();
		StopSound(SoundName.MagicAttractAnimation);
	}

	private void AddGameEventListeners()
	{
		// Board buses get all seven handlers; opponent buses get only the score handler.
		if (boardBus != null)
		{
			foreach (IEventBus item in boardBus)
			{
				item.AddListener(this, delegate(BoardChannel.MoveCardsFromPileToPile e)
				{
					AtMoveCardsFromPileToPile(e);
				});
				item.AddListener(this, delegate(BoardChannel.DeckReset e)
				{
					AtDeckReset(e);
				});
				item.AddListener(this, delegate(BoardChannel.TouchCardFailed e)
				{
					AtTouchCardFailed(e);
				});
				item.AddListener(this, delegate(BoardChannel.HintActionEvent e)
				{
					AtHintAction(e);
				});
				item.AddListener(this, delegate(BoardChannel.MagicActionEvent e)
				{
					AtMagicAction(e);
				});
				item.AddListener(this, delegate(BoardChannel.ScoreUpdateEvent e)
				{
					AtScoreUpdate(e);
				});
				item.AddListener(this, delegate(BoardMessagesChannel.ShowMessage e)
				{
					AtShowBoardMessage(e);
				});
			}
		}
		if (opponentsEventBus != null && opponentsEventBus.Count > 0)
		{
			for (int i = 0; i < opponentsEventBus.Count; i++)
			{
				opponentsEventBus[i].AddListener(this, delegate(BoardChannel.ScoreUpdateEvent e)
				{
					AtScoreUpdate(e);
				});
			}
		}
	}

	private void RemoveGameEventListeners()
	{
		if (boardBus != null)
		{
			foreach (IEventBus item in boardBus)
			{
				item.RemoveAllListeners(this);
			}
		}
		boardBus = null;
		// An empty opponent list causes an early return and stays in place until the next start
		// replaces it.
		if (opponentsEventBus == null || opponentsEventBus.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < opponentsEventBus.Count; i++)
		{
			opponentsEventBus[i].RemoveAllListeners(this);
		}
		opponentsEventBus = null;
	}

	private void AtMoveCardsFromPileToPile(BoardChannel.MoveCardsFromPileToPile e)
	{
		// Undo takes priority over every other rule and returns before the rollback check.
		if (e.moveCardSource == BoardChannel.MoveCardSource.UNDO)
		{
			Play(SoundName.Undo);
			return;
		}
		// One normal move can match more than one check below. A rollback that is not a short
		// swipe plays the throttled WrongCardMove, while a short-swipe rollback is silent.
		if (!e.isRollback)
		{
			// A move from the draw pile to the discard pile is throttled, so a burst of draws
			// within 0.2 seconds sounds once.
			if (e.fromPile.pileType == CardPileType.Deck_Draw && e.toPile.pileType == CardPileType.Deck_Discard)
			{
				PlayThrottled(SoundName.CardDraw);
			}
			if (e.toPile.pileType == CardPileType.Tableau)
			{
				Play(SoundName.PlaceCard);
			}
			// Foundation moves whose source is AUTO_END make no placement sound.
			if (e.toPile.pileType == CardPileType.Foundation && e.moveCardSource != BoardChannel.MoveCardSource.AUTO_END)
			{
				Play(SoundName.PlaceCard);
			}
		}
		else if (!e.isShortSwipe)
		{
			PlayThrottled(SoundName.WrongCardMove);
		}
	}

	private void AtDeckReset(BoardChannel.DeckReset e)
	{
		Play(SoundName.FlipDeck);
	}

	private void AtTouchCardFailed(BoardChannel.TouchCardFailed e)
	{
		PlayThrottled(SoundName.WrongCardMove);
	}

	private void AtMagicQuantityUpdate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.Magic> e)
	{
		// Example: a quantity of -1 with isInGame false plays ClearCooldownWithMagic, while -1
		// during a game plays nothing. Any positive quantity plays MagicGoesInInventory, in or out
		// of a game.
		if (!isInGame && e.quantity < 0)
		{
			Play(SoundName.ClearCooldownWithMagic);
		}
		if (e.quantity > 0)
		{
			Play(SoundName.MagicGoesInInventory);
		}
	}

	/// <summary>
	/// Gains of coins, TournamentWithoutCooldown and diamonds all reuse the MagicGoesInInventory
	/// clip; zero or negative changes are silent.
	/// </summary>
	private void AtCoinQuantityUpdate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.Coins> e)
	{
		if (e.quantity > 0)
		{
			Play(SoundName.MagicGoesInInventory);
		}
	}

	private void AtTWCDQuantityUpdate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.TournamentWithoutCooldown> e)
	{
		if (e.quantity > 0)
		{
			Play(SoundName.MagicGoesInInventory);
		}
	}

	private void AtDiamondsQuantityUpdate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.Diamonds> e)
	{
		if (e.quantity > 0)
		{
			Play(SoundName.MagicGoesInInventory);
		}
	}

	private void AtScoreUpdate(BoardChannel.ScoreUpdateEvent e)
	{
		// Only the local player's score has a sign check: a positive change plays ScorePoint and
		// anything else plays LosePoint. Any other player's update plays OpponenetScorePoint
		// whatever its sign.
		if (e.player.isLocalPlayer)
		{
			if (e.isPositive())
			{
				Play(SoundName.ScorePoint);
			}
			else
			{
				Play(SoundName.LosePoint);
			}
		}
		else
		{
			Play(SoundName.OpponenetScorePoint);
		}
	}

	private void AtHintAction(BoardChannel.HintActionEvent e)
	{
		Play(SoundName.Hint);
	}

	private void AtMagicAction(BoardChannel.MagicActionEvent e)
	{
		Play(SoundName.Magic);
	}

	private void AtBeingBehind(BoardChannel.AnimateBeingBehind e)
	{
		// A true flag starts MagicAttractAnimation looping at full volume; it lasts until a false
		// flag or the game stop event stops it.
		if (e.shouldAnimate)
		{
			Play(SoundName.MagicAttractAnimation, 1f, true);
		}
		else
		{
			StopSound(SoundName.MagicAttractAnimation);
		}
	}

	private void AtButtonClick(SoundChannel.ButtonClickSoundEvent e)
	{
		Play(SoundName.ButtonPush);
	}

	private void AtModalTouchClose(ModalChannel.AtModalTouchClose e)
	{
		Play(SoundName.ButtonPush);
	}

	private void AtResultsModalAnimationInStarted(TournamentChannel.GameResultsModalAnimationInStarted e)
	{
		// The 0.6-second delay goes to the sound manager with the request and is not waited for
		// here.
		Play(SoundName.EndRoundAnimationIn, 1f, false, 0.6f);
	}

	private void AtResultModalAnimationOutStarted(TournamentChannel.GameResultsModalAnimationOutStarted e)
	{
		Play(SoundName.EndRoundAnimationOut);
	}

	private void AtGameStartModalAnimationInStarted(TournamentChannel.GameStartModalAnimationInStarted e)
	{
		Play(SoundName.EndRoundAnimationIn);
	}

	private void AtGameStartModalAnimationOutStarted(TournamentChannel.GameStartModalAnimationOutStarted e)
	{
		Play(SoundName.EndRoundAnimationOut);
	}

	private void AtResultsModalScoreAnimationStarted(TournamentChannel.GameResultsModalScoreAnimationStarted e)
	{
		// Plays only the result clip; FourKings for a Won4K result comes from AtGameHasFinished.
		PlayGameResultAudioClip(e.resultType);
	}

	private void AtResultsModalKingBonusAnimationStarted(TournamentChannel.GameResultsModalKingBonusAnimationStarted e)
	{
		Play(SoundName.FourKings);
	}

	private void AtTournamentTreeCupAnimationStarted(TournamentChannel.TournamentTreeCupAnimationStarted e)
	{
		Play(SoundName.WinTournament);
	}

	private void AtGameCountdownStarted(TournamentChannel.GameCountdownStarted e)
	{
		// Example: StartAndWin gives ticks at 4.775, 5.675 and 6.575 seconds and the go sound at
		// 7.475; every other type uses the 6.275 lead-in.
		float initialDelay = gameStartCountdownInitialDelay;
		if (e.tournamentType == TournamentType.StartAndWin)
		{
			initialDelay = PRACTICE_GAME_START_COUNTDOWN_INITIAL_DELAY;
		}
		Play321Sequence(initialDelay, gameStartCountdownDelayBetweenTicks);
	}

	private void AtVolumeButtonEvent(VolumeEventChannel.SoundButtonPressed e)
	{
		// Any action other than soundOn turns effects off. The setting goes on the global
		// EventBus.Instance, not on the sound manager bus.
		bool enable = e.soundActionType == VolumeEventChannel.SoundButtonAction.soundOn;
		EventBus.Instance.Publish(new SoundChannel.SetSoundEffectsSetting(enable));
	}

	private void AtShopPupUp(TournamentChannel.ShopHelpBubbleClicked e)
	{
		// Closing the bubble, or opening it with playSound false, is silent.
		if (e.open && e.playSound)
		{
			Play(SoundName.ButtonPush);
		}
	}

	private void AtGameHasFinished(GameChannel.TheGameHasFinished e)
	{
		// Only Won4K plays here; the Win clip itself comes from the results modal handler.
		if (e.gameResult.GetResult() == ResultType.Won4K)
		{
			Play(SoundName.FourKings);
		}
	}

	private void AtFTUEPageChangeStarted(FTUENavigationChannel.FTUEPageChangeStarted e)
	{
		Play(SoundName.CardDraw);
	}

	private void AtShowBoardMessage(BoardMessagesChannel.ShowMessage e)
	{
		// messageId goes straight to Play, so its type decides which overload runs and whether
		// on-demand registration happens.
		Play(e.messageId);
	}

	protected void Play(SoundName soundName, float volume = 1f, bool loop = false, float delay = 0f)
	{
		// In on-demand mode a registration is published before every play of a mapped name, not
		// only the first.
		if (loadOnDemand && soundPathDictionary.ContainsKey(soundName))
		{
			RegisterSound(soundName, soundPathDictionary[soundName]);
		}
		Play(soundName.ToString(), volume, loop, delay);
	}

	/// <summary>
	/// Publishes without registering, so the name must already be known to the sound manager.
	/// </summary>
	protected void Play(string soundName, float volume = 1f, bool loop = false, float delay = 0f)
	{
		soundManagerBus.Publish(new SoundChannel.PlayAudioClip(soundName, volume, loop, delay));
	}

	private void StopSound(SoundName soundName)
	{
		// Stops the clip by the same enum-name key that Play used.
		soundManagerBus.Publish(new SoundChannel.StopAudioClip(soundName.ToString()));
	}

	private void PlayThrottled(SoundName soundName, float volume = 1f, bool loop = false, float delay = 0f)
	{
		// Calls that arrive while the flag is set are dropped, not queued.
		if (!playingThrottledSound)
		{
			StartCoroutine(PlayThrottledRoutine(soundName, volume, loop, delay));
		}
	}

	private IEnumerator PlayThrottledRoutine(SoundName soundName, float volume = 1f, bool loop = false, float delay = 0f)
	{
		// StartCoroutine runs up to the first yield at once, so the flag is set before
		// PlayThrottled returns. Example: calls at 0, 0.1 and 0.25 seconds play only at 0 and
		// 0.25.
		playingThrottledSound = true;
		Play(soundName, volume, loop, delay);
		yield return new WaitForSeconds(0.2f);
		playingThrottledSound = false;
	}
}
