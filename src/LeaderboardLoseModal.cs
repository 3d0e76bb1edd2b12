/*
 * Controller for the modal shown after losing a tournament while a cooldown runs. On attach it
 * loads slot prefabs, listens for tournament managers, shop and cooldown events, finds its child
 * views, and sets up a countdown: each tick updates the cooldown clock, and finishing hides the
 * cost views. `ShowModal` then initialises ranks, starts the countdown, shows either the last-week
 * slide or a cost slide, and finally shows the close button. A `CooldownFinished` event finishes
 * the modal; a close tap resets the navigation stack, possibly after a cross-promo interstitial.
 */
using Jalbelio.Modals;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Timers;
using Jalbelio.Navigation;
using AlraVex;
using Jalbelio.Leaderboard;

public class LeaderboardLoseModal : MHBehaviour, IModalEventListener
{
	TournamentManager tournamentManager;
	Text cooldownText;
	ModalViewModel myModalView;
	/// <summary>
	/// Set while a shop modal or interstitial is up; the next close tap only clears it instead of
	/// closing.
	/// </summary>
	bool anotherModalIsOn;
	SmarterCountdown countdown;
    /// <summary>
    /// Views that offer paying to skip the cooldown; every one of them is hidden when the countdown
    /// finishes.
    /// </summary>
    protected List<GameObject> costObjects = new List<GameObject>(5);

    LeaderboardRanksViewModel leaderboardRanks;
    GameObject slide1;
    GameObject slide2;
    GameObject resetTimerSlot;
    /// <summary>
    /// Optional free-tournament variant of slide 2; stays null when the prefab has no
    /// `Reset/Slide2TWNCD`, and `ShowSlide2` then uses `slide2`.
    /// </summary>
    GameObject slide2TWNCD;

    public Text lastWeekText;
    /// <summary>
    /// Pixels added to the timer slot's local y when the ranks view shows its no-wins error.
    /// </summary>
    public int timerSlotYOffsetForNoData = 170;
    protected TournamentWithoutCooldownManager tournamentWNCDManager;
    /// <summary>
    /// True only from the end of the in-animation until a hide, exit, cooldown finish or accepted
    /// close tap.
    /// </summary>
    protected bool canClose;
    public bool hasBalanceSlot;


	#region IModalEventListener IMPLEMENTATIONS
	public void AtModalAttach( ModalChannel.AtModalAttach e )
	{
		myModalView = e.modalViewModel;
		EventBus.Instance.Publish<SlotChannel.AttachPrefab>(new SlotChannel.AttachPrefab("LeaderboardRanks3", "LeaderboardSlotsAndTimer", "leaderboard_ranks_lose", null, gameObject));
		EventBus.Instance.Publish<SlotChannel.AttachPrefab>(new SlotChannel.AttachPrefab("LeaderboardResetTimer", "Timer", "leaderboard_timer_lose", null, gameObject));
		if (hasBalanceSlot)
		{
			EventBus.Instance.Publish<SlotChannel.AttachPrefab>(new SlotChannel.AttachPrefab("MagicBalance", "MagicBalancePrefab", "slot_magic_balance", null, gameObject));
		}

		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, (ev) => 
		{
			tournamentManager = ev.instance as TournamentManager;
		});
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<TournamentWithoutCooldownManager>>(this, (ev)=>{
			tournamentWNCDManager = ev.instance;
		});


		// Any successful skip publishes `CooldownFinished`; the modal then cancels the
		// cooldown-cleared notification and finishes itself, clearing `canClose` first so later
		// close taps are ignored.
		EventBus.Instance.AddListener<TournamentChannel.CooldownFinished>(this, delegate(TournamentChannel.CooldownFinished ev) {
			canClose = false;
			EventBus.Instance.Publish<NotificationsChannel.CancelNotification>(new NotificationsChannel.CancelNotification(DRADAFEN.NotificationType.CooldownCleared));
			myModalView.Finish();
		});
		// Published after the `CooldownFinished` listener above is registered.
		EventBus.Instance.Publish<TournamentChannel.CooldownStarted>(new TournamentChannel.CooldownStarted());


		EventBus.Instance.AddListener<ShopChannel.ShopModalOpened>(this, (ev)=>{
			anotherModalIsOn = true;
		});

		EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, delegate(ShopChannel.ShopModalFinished ev) {
			anotherModalIsOn = false;
		});

        try{
            // A missing ranks slot is only logged; `leaderboardRanks` then stays null and
            // `ShowModal` skips its `Init`.
            GameObject ranksSlot = transform.FindChild("RanksSlot/LeaderboardSlotsAndTimer").gameObject;
            leaderboardRanks = ranksSlot.GetComponent<LeaderboardRanksViewModel>();
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        //cooldown and chests
        GameObject mainHolder = transform.Find ("Reset/Slide2/TimeToNext").gameObject;
		cooldownText = mainHolder.transform.Find ("CooldownText").GetComponent<Text> ();
		slide1 = gameObject.transform.Find("Reset/Slide1").gameObject;
		slide2 = gameObject.transform.Find("Reset/Slide2").gameObject;
        costObjects.Add(slide2.transform.Find("CostText").gameObject);
        costObjects.Add(mainHolder);

        //TWNCD
        try{
            // The free-tournament slide is optional; any lookup failure inside this block is
            // logged and the remaining setup continues.
            Transform twncdSlide = gameObject.transform.Find("Reset/Slide2TWNCD");
            if(twncdSlide != null){
                slide2TWNCD = twncdSlide.gameObject;
                costObjects.Add(slide2TWNCD.transform.Find("balance_twncd").gameObject);
                costObjects.Add(slide2TWNCD.transform.Find("CostText").gameObject);
                // The balance label shows the free-tournament count followed by " X", so 3 gives
                // "3 X".
                slide2TWNCD.transform.Find("balance_twncd/Balance").gameObject.GetComponent<Text>().text = tournamentWNCDManager.GetAvailableFreeTournaments() + " X";
                slide2TWNCD.SetActive(false);
            }
        } catch (System.Exception ex) {
            Debug.Log("Cannot find TWNCD objects in prefab.");
            Debug.LogException(ex);
        }

        // Both cost slides start hidden; `ShowSlide2` later turns on exactly one of them.
        slide2.SetActive (false);

		//reset slot
		resetTimerSlot = gameObject.transform.Find("Reset/TimerSlot").gameObject;

		//last week text
		lastWeekText = gameObject.transform.Find("Reset/Slide1/ResetPanel/Text").gameObject.GetComponent<Text>();

		//cooldown
		int tournamentsPlayed = 0;
		// `tournamentsPlayed` is read right after this registration, so it holds the stats value
		// only if the listener has run by then; otherwise it stays 0 and the cooldown is reset.
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<StatsManager>>(this, delegate(StickyChannel.ProviderRequestAsync<StatsManager> ev) {
			tournamentsPlayed = ev.instance.GetTournamentsPlayed();
		});
		// With at most one tournament played, the cooldown is reset before the countdown reads the
		// remaining seconds.
		if(tournamentsPlayed <= 1)
		{
			Logger.Info("We reset the cooldown, because #222 no CD first tournament");
			tournamentManager.ResetCooldown();
		}

		countdown = new SmarterCountdown("LeaderboardLoseCooldown");
		countdown.countToSeconds = tournamentManager.GetCooldownSecondsRemained();
		Logger.Info("LDB cooldown found " + tournamentManager.GetCooldownSecondsRemained().ToString());
		countdown.StepChanged.AddListener(delegate(SmarterCountdown instance) {
			if(cooldownText != null) cooldownText.text = instance.GetCurrentStepAsClock();
		});
		// Once finished, all cost views are hidden, so paying to skip is no longer offered.
		countdown.StatusChanged.AddListener (delegate(SmarterCountdown.Status newStatus) {
            Logger.Info("LLM" + newStatus);
            if(newStatus == SmarterCountdown.Status.Finished && costObjects != null){
                foreach(GameObject g in costObjects){
                    g.SetActive(false);
                }
            }
		});
	}

	public void AtModalShow( ModalChannel.AtModalShow e )
	{
		StartCoroutine(ShowModal());
	}
	#endregion
	
	/// <summary>
	/// Each `yield return null` waits one frame. The countdown starts a frame after the ranks
	/// `Init`, then views are rearranged, the slide is chosen, and the close button is shown last.
	/// </summary>
	IEnumerator ShowModal() {
		yield return null;
        if (leaderboardRanks != null)
        {
            leaderboardRanks.Init();
        }
		if(countdown != null)
		{
			//start animations and actions right after data in ranks panel is set
			yield return null;
			countdown.StartCount();
		}
        RearrangeViewsIfNeeded();
        yield return null;
        ShowLastWeekSlide();
		yield return null;
		myModalView.ShowCloseButton();
	}

	#region IModalEventListener IMPLEMENTATIONS
	public void AtModalClickOverlay( ModalChannel.AtModalClickOverlay e )
	{
	}
		
	public void AtModalHide( ModalChannel.AtModalHide e )
	{
		canClose = false;
	}
		
	/// <summary>
	/// Stops the countdown and drops every listener this object registered, along with the ranks
	/// view's own listeners.
	/// </summary>
	public void AtModalDetach( ModalChannel.AtModalDetach e )
	{
		//stop smarter countdown
		if(countdown != null)
		{
			countdown.StopCount();
			countdown = null;
		}
		if(leaderboardRanks != null)
		{
			leaderboardRanks.DetachListeners();
		}
		CancelInvoke();
		EventBus.Instance.RemoveAllListeners(this);
	}
		
	public void AtModalEnter( ModalChannel.AtModalEnter e )
	{
	}
		
	public void AtModalExit( ModalChannel.AtModalExit e )
	{
		canClose = false;
	}
		
	/// <summary>
	/// Close taps are accepted only from this point on.
	/// </summary>
	public void AtModalInAnimationFinished( ModalChannel.AtModalInAnimationFinished e )
	{
		canClose = true;
	}
		
	public void AtModalOutAnimationFinished( ModalChannel.AtModalOutAnimationFinished e )
	{
	}
	#endregion

    void RearrangeViewsIfNeeded(){
        // With the default offset of 170, a timer slot at local y 0 moves to y 170.
        if( leaderboardRanks.IsErrorNoWinsActiveOnScreen()){
            //Move the chests so the timer goes under the red bar
            Vector3 pos = resetTimerSlot.transform.localPosition;
            pos.y += timerSlotYOffsetForNoData;
            resetTimerSlot.transform.localPosition = pos;
        }
    }

    void ShowLastWeekSlide(){

        // Stays true when there are no `GLOBAL_WEEKLY` ranks. Points of null or at most 1 count as
        // none: 1 point can show the last-week slide, while 2 points go straight to slide 2.
        bool lastWeekPointsAreZeroOrLess = true; 
        if (leaderboardRanks.ldb.HasRanksFor(LeaderboardTypes.Types.GLOBAL_WEEKLY))
        {
            int? globalWeeklyPoints;
            globalWeeklyPoints = leaderboardRanks.ldb.GetLatestRank(LeaderboardTypes.Types.GLOBAL_WEEKLY).GetCurrentVersionPoints();
            lastWeekPointsAreZeroOrLess = globalWeeklyPoints == null || (globalWeeklyPoints != null && globalWeeklyPoints.Value <= 1);
        }

        // The last-week slide also needs last-week data and at least one last-week tournament.
        if (leaderboardRanks.HasLastWeekData() && lastWeekPointsAreZeroOrLess && leaderboardRanks.GetLastWeekTournamentsCount() > 0)
        {
            const string resetText = "LDB_LAST_WEEK";
            var replaces = new Dictionary<string, string>();
            replaces.Add("tournaments_count", leaderboardRanks.GetLastWeekTournamentsCount().ToString());
            replaces.Add("rank", leaderboardRanks.GetLastWeekRank().ToString());
            string resetRankText = Language.Get(resetText, replaces);
            lastWeekText.text = resetRankText;
            slide1.SetActive(true);
        } else {
            ShowSlide2();
        }
    }


    /// <summary>
    /// Only starts the `SLIDE1_OUT` animation; `Slide1FinishedOutAnimation`, run when it ends,
    /// shows slide 2.
    /// </summary>
    public void AtNextButtonClick(){
        AnimationHelper.StartAllAnimationsInChildren(gameObject, "SLIDE1_OUT");
    }

    public void Slide1FinishedOutAnimation(){
        ShowSlide2 ();
    } 

    void ShowSlide2(){
        // The free-tournament slide is chosen only when its manager was delivered, the slide
        // exists and free tournaments are available.
        if(tournamentWNCDManager != null && slide2TWNCD != null && tournamentWNCDManager.CheckAvailableFreeTournaments()){
            slide2TWNCD.SetActive(true);
        } else {
            slide2.SetActive (true);
        }
    }

    public void AtModalClickClose(ModalChannel.AtModalTouchClose e)
    {
        if (!canClose)
        {
            return;
        }
        // A close tap while a shop or interstitial is on only clears the flag and does not leave.
        if (anotherModalIsOn)
        {
            anotherModalIsOn = false;
            return;
        }
        // From here the close is committed: either a cooldown-lost interstitial is shown and the
        // stack resets when it closes, or the stack resets at once.
        canClose = false;

        if( CrossPromo.MHCrossPromo.GetInstance().HasAnyValidInterstitials(CrossPromo.MHxPromo.PlacementZone.INTERSTITIAL_IN_COOLDOWN_LOST))
        {
            CrossPromo.MHCrossPromo.GetInstance().ShowAnyInterstitialType(CrossPromo.MHxPromo.PlacementZone.INTERSTITIAL_IN_COOLDOWN_LOST);
            // Marks the interstitial as another modal, so a close tap during it is consumed.
            anotherModalIsOn = true;
            EventBus.Instance.AddListener<XPromoChannel.XPromoClosed>(this, delegate(XPromoChannel.XPromoClosed ev) {
                EventBus.Instance.Publish<NavigationChannel.ResetStack>(new NavigationChannel.ResetStack());
            });
        }else{
            EventBus.Instance.Publish<NavigationChannel.ResetStack>(new NavigationChannel.ResetStack());
        }
    }

    /// <summary>
    /// Listeners are removed on destroy as well as on detach.
    /// </summary>
    void OnDestroy(){
        EventBus.Instance.RemoveAllListeners(this);
    }
}
