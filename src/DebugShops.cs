/*
 * Adds shop entries to the debug menu and tracks the players of the current game so that a narrow
 * loss can be staged. Start does nothing outside debug builds; otherwise it listens for game start
 * and stop and publishes one AddDebugFunction per menu entry. The game-start handler picks out the
 * local player and one other player, which OpenNarrowLossshop needs to fake a one-point loss and
 * press the new-game button. Without both players it opens the narrow loss screen directly with a
 * forcing argument.
 */
using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Navigation;
using DRADAFEN;
using AlraVex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugShops : MHBehaviour
{
    private List<Player> currentGamePlayers;
    private Player localPlayer;
    private Player otherRandomPlayer;

    void Start()
    {
        // Returning before base.Start keeps release builds from running the base setup,
        // subscribing to game events or adding any menu entry.
        if (!Debug.isDebugBuild) {
            return;
        }

        base.Start();

        EventBus.Instance.AddListener<GameChannel.StartGame>(this, this.AtGameStart);
        EventBus.Instance.AddListener<GameChannel.StopGame>(this, this.AtGameEnd);
        AddDebug();
    }

    protected void AddDebug()
    {
        eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction() {
            name = "Shops/Set WelcomeShop Not Shown",
            function = delegate() {
                // Clearing the flag lets GetValidShopToOpen pick the welcome shop again for a
                // non-paying user with a zero balance.
                WelcomePackageShop.SetWelcomeShopModalShown(false);
            }});
        eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction() {
            name = "Shops/Open narrow loss shop",
            function = delegate() {
                OpenNarrowLossshop();
            }});

        eventBus.Publish<DebugChannel.AddDebugFunction> (new DebugChannel.AddDebugFunction () {
            name = "Shops/Open default shop",
            function = delegate () {
                // Passing a ShopType as the navigation argument makes MagicShopNode.Attach open
                // that variant directly, skipping the balance check in GetValidShopToOpen.
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new MHNavigationChannel.MagicShopScreen(Jalbelio.Navigation.Manager.ScreenType.Modal), DRADAFEN.ShopType.defaultShop));
       }});

        eventBus.Publish<DebugChannel.AddDebugFunction> (new DebugChannel.AddDebugFunction () {
            name = "Shops/Open zero shop",
            function = delegate () {
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new MHNavigationChannel.MagicShopScreen(Jalbelio.Navigation.Manager.ScreenType.Modal), DRADAFEN.ShopType.zeroShop));
       }});

        eventBus.Publish<DebugChannel.AddDebugFunction> (new DebugChannel.AddDebugFunction () {
            name = "Shops/Open welcome shop",
            function = delegate () {
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new MHNavigationChannel.MagicShopScreen(Jalbelio.Navigation.Manager.ScreenType.Modal), DRADAFEN.ShopType.welcomeShop));
       }});

        eventBus.Publish<DebugChannel.AddDebugFunction> (new DebugChannel.AddDebugFunction () {
            name = "Shops/Open convert in round",
            function = delegate () {
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new MHNavigationChannel.ConvertDuringRoundScreen(Jalbelio.Navigation.Manager.ScreenType.Modal), DRADAFEN.ShopType.convertDuringRound));
       }});
    }

    private void AtGameStart(GameChannel.StartGame e)
    {
        currentGamePlayers = e.players;
        // localPlayer is reset before the scan; with more than one non-local player, the last one
        // in the list becomes otherRandomPlayer.
        localPlayer = null;

        foreach (Player p in currentGamePlayers) {
            if (p.isLocalPlayer)
                localPlayer = p;
            else
                otherRandomPlayer = p;
        }
    }

    private void AtGameEnd(GameChannel.StopGame e)
    {
        localPlayer = null;
        otherRandomPlayer = null;
        currentGamePlayers = null;
    }
    private void OpenNarrowLossshop()
    {
        if (localPlayer == null || otherRandomPlayer == null) {
            // The true argument is what NarrowLossShopNode.IsValid treats as a forced open,
            // skipping its balance and game-result checks, though its once-per-round check still
            // applies.
            eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new MHNavigationChannel.NarrowLossShopScreen(Jalbelio.Navigation.Manager.ScreenType.Modal), true));
            return;
        }

        // The sequence runs the score setup, waits half a second, then clicks the button, so the
        // click comes after the score and button events were published.
        Sequence mySequence = DOTween.Sequence();

        mySequence.AppendCallback(delegate () {
            // Scores of 20 against 19 give a difference of 1, below the maxPointDifference of 3
            // that NarrowLossShopNode compares against.
            otherRandomPlayer.gameData.SetPlayerScore(20);
            otherRandomPlayer.gameData.board.myBus.Publish<BoardChannel.ScoreUpdateEvent>(new BoardChannel.ScoreUpdateEvent(20, 0, otherRandomPlayer, null, false));
            localPlayer.gameData.SetPlayerScore(19);
            localPlayer.gameData.board.myBus.Publish<BoardChannel.ScoreUpdateEvent>(new BoardChannel.ScoreUpdateEvent(19, 0, localPlayer, null, false));
            localPlayer.gameData.board.myBus.Publish<BoardChannel.EnableNewGameButton>(new BoardChannel.EnableNewGameButton());
        });
        mySequence.AppendInterval(0.5f);
        mySequence.AppendCallback(delegate () {
            // The button is found by type in the scene and clicked through the EventSystem
            // pointer-click handler, as a tap would; if no NewGameButton exists the click is
            // skipped.
            NewGameButton b = Object.FindObjectOfType<NewGameButton>();
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            if (b != null) {
                ExecuteEvents.Execute(b.gameObject, pointerData, ExecuteEvents.pointerClickHandler);
            }
        });
        mySequence.Play();
    }
}
