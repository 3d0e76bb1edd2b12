/*
 * Binds a Klondike board view to a SolitaireBoardModel. AttachModel swaps the model, first
 * detaching from the previous one's bus, then subscribes handlers on the board's own bus and on
 * the global EventBus. Those handlers wire spawned prefabs (power-up buttons, score, name and
 * avatar views, score animations) to the board, and create the new-game button and end-game timer
 * in named slots. Pause and resume toggle isEnabled, and stop unsubscribes from both buses.
 * ReleaseObjectsToPools hands back the avatar and score animation objects this view holds.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalbelio.Events;
using Jalbelio.MHResources;
using Jalbelio.Base;

namespace AlraVex
{
    public class SolitaireBoardViewModel : SolitaireBoardKlondikeVM
    {
        protected AvatarView avatarView;
        protected Coroutine magicCardAnimationCoroutine;
        public GameObject magicBtnGO, deckResetGO;
        protected GameObject endGameTimerGO, scoreAnimationsGO;
        public GameModalKlondike gameModal;

        public SolitaireBoardViewModel ()
        {
        }

        /// <summary>
        /// Looks up the prefab set, pile controller, animator and reset helper as components on
        /// this same GameObject, and gives the animator a back reference. Both lookup dictionaries
        /// are recreated here, so calling Init again drops any earlier pile and card mappings.
        /// </summary>
        public override void Init()
        {
            if(enabledLogging) {this.Log("SBVM", "Init is enabled" + isEnabled);}
            this.viewPrefabs = GetComponent<SolitaireBoardViewPrefabs>();
            this.pileController = GetComponent<SolitaireBoardPileController>();
            this.pileAnimator = GetComponent<SolitaireBoardPileAnimator>();
            this.pileAnimator.boardViewModel = this;
            this.pileModelToViewModel = new Dictionary<CardPileModel, CardPileViewModel>();
            this.cardModelToViewModel = new Dictionary<Card, CardViewModel>();
            this.deckDrawAfterReset = this.GetComponent<DeckDrawAfterReset>();
            this.animationLayer = GameObject.Find("AnimationLayer");
        }

        /// <summary>
        /// Every position counts as inside the board, whatever its coordinates.
        /// </summary>
        public override bool isInBoundries(Vector3 position) {
            return true;
        }

        private void OnEnable()
        {

        }

        private void OnDisable()
        {

        }

        #region attaching listeners

        /// <summary>
        /// boardModel must already be set, since every subscription after the first dereferences
        /// it. The four ConnectPowerUpToBoardBus registrations resolve to the matching
        /// AtConnectPowerUp overloads by their generic argument.
        /// </summary>
        public void AttachListeners()
        {
            if (boardModel != null)
            {
                boardModel.myBus.AddListener<BoardChannel.UpdateMoveCardViewsFromPileToPile>(this, AtUpdateMoveCardViewsFromPileToPile);
            }
            boardModel.myBus.AddListener<SolitaireChannel.StartDeal>(this, AtStartDeal);
            boardModel.myBus.AddListener<BoardChannel.GenerateCardsAfterDeal>(this, AtGenerateCards);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedFoundation>(this, AtAttachedFoundation);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedTableau>(this, AtAttachedTableau);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedDrawAndDiscard>(this, AtAttachedDrawAndDiscard);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedMovingLayer>(this, AtAttachedMovingLayer);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedAvatarToPlayer>(this, AtAttachedAvatar);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedNameViewToPlayer>(this, AtAttachedNameView);
            boardModel.myBus.AddListener<SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.UseHint> >(this, AtConnectPowerUp);
            boardModel.myBus.AddListener<SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.UseMagic> >(this, AtConnectPowerUp);
            boardModel.myBus.AddListener<SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.UseUndo> >(this, AtConnectPowerUp);
            boardModel.myBus.AddListener<SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.BuyMagic> >(this, AtConnectPowerUp);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedScoreViewToPlayer>(this, AtAttachedScoreView);
            boardModel.myBus.AddListener<SolitaireChannel.AttachedScoreAnimations>(this, AtAttachedScoreAnimation);
            boardModel.myBus.AddListener<BoardChannel.EnableNewGameButton>(this, AtEnabledNewGameButton);
            boardModel.myBus.AddListener<BoardChannel.StartEndGameTimer>(this, AtEndGameTimerStart);
            boardModel.myBus.AddListener<BoardChannel.StartNarrowLossTimer>(this, AtNarrowLossTimerStart);
            boardModel.myBus.AddListener<BoardChannel.MoveCardsFromPileToPileStart>(this, AtMoveCardsFromPileToPileStart);
            Jalbelio.Events.EventBus.Instance.AddListener<GameChannel.PauseGame> (this, AtPauseGame);
            Jalbelio.Events.EventBus.Instance.AddListener<GameChannel.ResumeGame> (this, AtResumeGame);
            Jalbelio.Events.EventBus.Instance.AddListener<GameChannel.StopGame> (this, AtStopGame);
        }

        /// <summary>
        /// Removes every handler this object registered on both buses. It reads boardModel, so a
        /// model must be attached.
        /// </summary>
        protected void DetachListeners()
        {
            boardModel.myBus.RemoveAllListeners(this);
            Jalbelio.Events.EventBus.Instance.RemoveAllListeners(this);
        }

        public override void AttachModel(SolitaireBoardModel newBoardModel, GameModalKlondike gameModal = null)
        {
            this.Log("SBVM", "Attached model ", newBoardModel.ToString());
            // Unsubscribing from the old model before replacing it keeps the previous board's
            // events from reaching this view.
            if (this.boardModel != null) {
                this.DetachListeners();
                this.boardModel = null;
            }

            this.boardModel = newBoardModel;
            this.AttachListeners();
            this.gameModal = gameModal;
        }

        #endregion

        #region power ups

        public void AtConnectPowerUp(SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.UseHint> e)
        {
            // HintAnimator and AutoHint are read with GetComponent from the HintButton's own
            // GameObject, not from its children, so all three components must sit on that object.
            // A missing HintButton raises UnityException.
            HintButton hintButton = e.prefabInstance.transform.GetComponentInChildren<HintButton>();
            if (hintButton == null) {
                throw new UnityException("UseHint prefab is missing HintButton component.");
            }
            hintButton.AttachToBoardBus(boardModel.myBus);
            hintButton.GetComponent<HintAnimator>().Init(this, this.deckResetGO, this.magicBtnGO);
            hintButton.GetComponent<AutoHint>().SetBoardViewModel(this);
        }

        public void AtConnectPowerUp(SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.UseUndo> e)
        {
            UndoPowerUp.IUndoButton undo = e.prefabInstance.GetComponentInChildren<UndoPowerUp.IUndoButton>();
            if (undo == null) {
                throw new UnityException("UseUndo prefab is missing UndoTouchInput component.");
            }
            undo.AttachToBoardBus(boardModel.myBus);
        }

        public void AtConnectPowerUp(SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.BuyMagic> e)
        {
            // Passing true also searches inactive children, as the MagicButton lookup below does.
            // This button receives the board model itself rather than its bus.
            AddMagicButton addMagicButton = e.prefabInstance.transform.GetComponentInChildren<AddMagicButton>(true);
            if (addMagicButton == null) {
                throw new UnityException("BuyMagic prefab is missing AddMagicButton component.");
            }
            addMagicButton.boardModel = boardModel;
        }

        public void AtConnectPowerUp(SolitaireChannel.ConnectPowerUpToBoardBus<GameBoardInsertable.UseMagic> e)
        {
            MagicButton magicButton = e.prefabInstance.transform.GetComponentInChildren<MagicButton>(true);
            if (magicButton == null) {
                throw new UnityException("UseMagic prefab is missing MagicButton component.");
            }
            // MagicButton is handed this view model instead of the board bus.
            magicButton.AttachToBoardBus(this);
        }

        #endregion

        #region attached views

        public void AtAttachedScoreView(SolitaireChannel.AttachedScoreViewToPlayer e)
        {
            // isLocal only feeds the log line.
            bool isLocal = (this.boardModel.player.isLocalPlayer);
            this.Log("SBVM", "AtAttachedScoreView" , isLocal.ToString());
            // The score view is found by the name carried in the event. If no such object exists
            // or it has no ScoreView, nothing is attached and no error is raised. The bus it binds
            // to comes from the event's board, not from this.boardModel.
            GameObject textView = GameObject.Find(e.textViewName);
            if (textView != null && textView.GetComponent<ScoreView>() != null) {
                textView.GetComponent<ScoreView>().AttachToBoardBus(e.board);
            }
        }

        public void AtAttachedAvatar(SolitaireChannel.AttachedAvatarToPlayer e)
        {
            // The avatar reference is kept so ReleaseObjectsToPools can hand it back. The view is
            // bound to this board's player and then hidden.
            avatarView = e.view.GetComponent<AvatarView>();
            avatarView.AttachModel(boardModel.player);
            e.view.gameObject.SetActive(false);
        }

        public void AtAttachedNameView(SolitaireChannel.AttachedNameViewToPlayer e)
        {
            if (boardModel.player.isLocalPlayer) {
                this.Log("SBVM", "AtAttachedNameView");
            }
            GameObject nameView = GameObject.Find(e.textViewName);
            if (nameView != null && nameView.GetComponent<PlayerNameView>() != null) {
                nameView.GetComponent<PlayerNameView>().AttachModel(e.player);
            }
        }

        public void AtAttachedScoreAnimation(SolitaireChannel.AttachedScoreAnimations e)
        {
            this.scoreAnimationsGO = e.prefabInstance;
            this.scoreAnimationsGO.GetComponent<ScoringAnimationsViewModel>().AttachToBoardBus(this);
        }

        protected void AtEnabledNewGameButton(BoardChannel.EnableNewGameButton readyEvent)
        {
            // Each call instantiates a fresh button and asks the slot system, over the global bus,
            // to place it in slot_new_game. The fixed name lets AtEndGameTimerStart find it later
            // with GameObject.Find.
            GameObject gameMethodButtonPrefab = GameObject.Instantiate(ResourceLoader.LoadPrefab ("NewGameButton", "NewGameButton", null));
            Insertable insertable = gameMethodButtonPrefab.GetComponent<Insertable> ();
            Jalbelio.Events.EventBus.Instance.Publish<SlotChannel.AttachGameObject> (new SlotChannel.AttachGameObject (insertable, "slot_new_game"));
            gameMethodButtonPrefab.name = "NewGameButton";
            gameMethodButtonPrefab.GetComponent<NewGameButton> ().AttachToBoard (this.boardModel);
            gameMethodButtonPrefab.SetActive(true);
        }

        public void AtEndGameTimerStart(BoardChannel.StartEndGameTimer readyEvent)
        {
            // let's save some performance, we don't need game method anymore
            GameObject newGameButton = GameObject.Find ("NewGameButton");
            // The button is destroyed only when the timer event is for this board's player. The
            // timer below is added either way.
            if (newGameButton != null && readyEvent.player == boardModel.player) {
                DestroyImmediate (newGameButton);
            }

            // AddEndGameTimerToBoard instantiates a new timer on every call and overwrites
            // endGameTimerGO. The end-game bus is assigned before StartTimer(false) runs.
            this.AddEndGameTimerToBoard ();
            this.endGameTimerGO.GetComponent<EndGameTimerManager> ().endManagerBus = this.boardModel.endGameManagerBus;
            endGameTimerGO.GetComponent<EndGameTimerManager>().StartTimer(false);
        }

        public void AtNarrowLossTimerStart(BoardChannel.StartNarrowLossTimer readyEvent)
        {
            // An existing timer is reused. Example: with no timer yet and minutes = 2, one is
            // created, 2 minutes are added and StartTimer(true) runs. With an active timer already
            // in the hierarchy, the 2 minutes are only added to its counter. An existing timer
            // that is inactive in the hierarchy is restarted as well.
            bool alreadyHasAnActiveTimerPlayer = true;
            if (this.endGameTimerGO == null) {
                this.AddEndGameTimerToBoard();
                alreadyHasAnActiveTimerPlayer = false;
            }
            EndGameTimerManager manager = endGameTimerGO.GetComponent<EndGameTimerManager>();
            manager.AddMinutesToCounter(readyEvent.minutes, true);
            if (alreadyHasAnActiveTimerPlayer == false || !endGameTimerGO.activeInHierarchy) {
                manager.StartTimer(true);
                manager.endManagerBus = this.boardModel.endGameManagerBus;
            }
        }

        protected void AddEndGameTimerToBoard()
        {
            // Loads the EndGameTimer prefab and hands its Insertable to the slot system for
            // slot_end_game_timer. It is then named so it can be identified in the scene.
            this.endGameTimerGO = GameObject.Instantiate(ResourceLoader.LoadPrefab ("EndGameTimer", "EndGameTimer", null));
            Insertable insertable = endGameTimerGO.GetComponent<Insertable> ();

            Jalbelio.Events.EventBus.Instance.Publish<SlotChannel.AttachGameObject> (new SlotChannel.AttachGameObject(insertable, "slot_end_game_timer"));
            endGameTimerGO.name = "EndGameTimer";
        }

        #endregion

        #region main game events

        public void AtPauseGame(GameChannel.PauseGame e) 
        {
            // Only the flag changes; all listeners stay registered while paused.
            this.isEnabled = false;
        }

        public void AtResumeGame(GameChannel.ResumeGame e)
        {
            this.isEnabled = true;
        }
          
        public void AtStopGame(GameChannel.StopGame e) 
        {
            // After this, neither bus delivers events to this view until AttachModel subscribes it
            // again.
            this.DetachListeners();
        }

        public override void ReleaseObjectsToPools()
        {
            base.ReleaseObjectsToPools();
            // Each reference is cleared after release, so a repeated call does not release the
            // same object twice. The score animations object must carry an IPoolRelease component.
            if (this.avatarView != null) {
                avatarView.ReleaseObject();
                this.avatarView = null;
            }

            if (this.scoreAnimationsGO != null) {
                this.scoreAnimationsGO.GetComponent<IPoolRelease>().ReleaseObject();
                this.scoreAnimationsGO = null;
            }
        }
        #endregion
    }
}
