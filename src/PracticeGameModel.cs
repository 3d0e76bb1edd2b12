/*
 * Single-player, single-round ITournament used for practice. It holds the round's shuffle and the
 * one player match that SetTournamentPlayerMatches supplies, and fetches the shuffle manager
 * through a sticky provider request.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalbelio.Events;
using Jalbelio.Currencies;
using Jalbelio.Base;
using Jalbelio.MHResources;
using AlraVex;

/// <summary>
/// Practice game model.
/// </summary>
public class PracticeGameModel : Jalbelio.Base.MHModel, ITournament
{
    public PracticeGameModel(List<Player> players, ShuffleModel roundShuffle)
    {
        this.roundShuffle = roundShuffle;
        Jalbelio.Events.EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<ShuffleManager>>(this, (e) => { shuffleManager = e.instance; });
    }

    #region ITournament implementation
    /// <summary>
    /// Public and static, so every instance reports this same round number.
    /// </summary>
    public static int PRACTICE_ROUND_INDEX = 0;
    ShuffleModel roundShuffle;
    PlayerMatch practiceMatch;
    ShuffleManager shuffleManager;
    public ShuffleModel GetCurrentShuffle() { return roundShuffle; }
    public int GetNumberOfPlayers() { return 1; }
    public int GetNumberOfRounds() { return 1; }
    public int GetRoundNumber() { return PRACTICE_ROUND_INDEX; }
    public PlayerMatch GetPracticeMatch() { return practiceMatch;}
    public void SetTournamentPlayerMatches(PlayerMatch practiceMatch) { this.practiceMatch = practiceMatch; }
    /// <summary>
    /// practiceMatch must be set through SetTournamentPlayerMatches before this call, or it
    /// dereferences null.
    /// </summary>
    public bool IsFinishedWithFinalePlayed() { return practiceMatch.HasWinner(); }
    public TournamentType GetTournamentType() { return TournamentType.Practice; }
    #endregion

}
