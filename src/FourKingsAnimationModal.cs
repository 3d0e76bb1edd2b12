/*
 * Plays one 4-kings celebration animation, picked at random without repeats. When the modal is
 * shown, it gathers every animation player among its children. It builds a static, shuffled list
 * of (player, animation) pairs and pops the front pair to play. When that animation finishes, or
 * when nothing can be played, the modal closes. A click on the overlay doubles the tween speed
 * once per run.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.Modals;
using Jalbelio.Events;
using DG.Tweening.Core;
using Jalbelio.CardAnimations;
using Jalbelio.Base;

public class FourKingsAnimationModal : MHBehaviour, IModalEventListener
{
	private const float ANIMATION_SPEED_NORMAL = 1f;
	private const float ANIMATION_SPEED_FAST = 2f;

    private ModalViewModel myModalView;

    private CardAnimationPlayer[] animationPlayers;
	private CardAnimationPlayer currentAnimationPlayer;

	private bool animationIsSetToFast = false;

	public FourKingsAnimationModal()
	{
	}

	public void AtModalAttach(ModalChannel.AtModalAttach e)
	{
		myModalView = e.modalViewModel;
		myModalView.HideCloseButton();
	}

	public void AtModalShow(ModalChannel.AtModalShow e)
	{
		if(Init())
		{
			PlayAnimation();
		}
	}

	public void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e)
	{
		if(currentAnimationPlayer != null && !animationIsSetToFast)
		{
			// Speeds up the tweens of the running animation; the flag stops a second click from
			// applying it again.
			currentAnimationPlayer.SetTweensTimeScale(ANIMATION_SPEED_FAST);
			animationIsSetToFast = true;
		}
	}

	public void AtModalClickClose(ModalChannel.AtModalTouchClose e)
	{
		
	}

	public void AtModalHide(ModalChannel.AtModalHide e)
	{

	}

	public void AtModalDetach(ModalChannel.AtModalDetach e)
	{
		
	}

	public void AtModalEnter(ModalChannel.AtModalEnter e)
	{

	}

	public void AtModalExit(ModalChannel.AtModalExit e)
	{

	}

	public void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e)
	{

	}

	public void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e)
	{
		
	}

	private bool Init()
	{
		animationPlayers = GetComponentsInChildren<Jalbelio.CardAnimations.CardAnimationPlayer>();

		int animationCount = 0;

		for(int i = 0; i < animationPlayers.Length; i++)
		{
			animationCount += animationPlayers[i].AnimationCount();
		}

		// With no animations across all players, the modal closes right away and nothing plays.
		if(animationCount == 0)
		{
			this.Log("4KingsAnimation", "Trying to play 4kings animation but no animations assigned to player!");

			myModalView.Finish();
			return false;
		}

		InitRandomIndices();
		return true;
	}

    private void PlayAnimation()
    {
		if(animationPlayers == null || animationPlayers.Length == 0 || randomIndexList == null)
		{
			myModalView.Finish();
			return;
		}

		Vector2 randomIndex = GetRandomIndex();

		this.Log("4KingsAnimation", "Animation : first random index " + randomIndex);

		// An index past the last player is taken as a list built for other players, so the list
		// is rebuilt and a second index is drawn.
		if((int)randomIndex.x >= animationPlayers.Length)
		{
			randomIndexList = null;

			InitRandomIndices();

			randomIndex = GetRandomIndex();

			this.Log("4KingsAnimation", "Animation : second random index " + randomIndex);
		}
		
		// Still out of range after a rebuild, so the modal closes instead of indexing past the
		// array.
		if((int)randomIndex.x >= animationPlayers.Length)
		{
			myModalView.Finish();
			return;
		}
		
		CardAnimationPlayer animationPlayer = animationPlayers[(int)randomIndex.x];
		
		if(animationPlayer == null)
		{
			myModalView.Finish();
			return;
		}
		
		animationPlayer.OnAnimationFinished += AnimationFinished;
		// y holds the animation index, or the player's forced id when one is set.
		animationPlayer.Play((int)randomIndex.y);
		currentAnimationPlayer = animationPlayer;
    }

    private void AnimationFinished()
    {
		this.Log("4KingsAnimation", "Animation finished!");
		
		// Resets the speed-up flag, so the next animation can be sped up again.
		animationIsSetToFast = false;

        myModalView.Finish();
    }

    /// <summary>
    /// Static, so the remaining draws carry over between modal instances; each animation plays once
    /// before any repeats.
    /// </summary>
    private static List<Vector2> randomIndexList;
    private Shuffler<Vector2> shuffler;

	protected void InitRandomIndices()
	{
		if(animationPlayers == null || animationPlayers.Length == 0)
		{
			return;
		}

		if(randomIndexList == null)
		{
			randomIndexList = new List<Vector2>();
		}

		// A non-empty list is kept as it is; only an empty or new list gets refilled.
		if(randomIndexList.Count > 0)
		{
			return;
		}

		randomIndexList.Clear();

		for(int i = 0; i < animationPlayers.Length; i++)
		{
			int num = animationPlayers[i].AnimationCount();

			for(int j = 0; j < num; j++)
			{
				// A player with a forced id adds that id once for each of its animations, so that
				// id is picked more often.
				if(animationPlayers[i].forcedAnimationId != -1)
				{
					randomIndexList.Add(new Vector2(i, animationPlayers[i].forcedAnimationId));
				}
				else
				{
					randomIndexList.Add(new Vector2(i, j));
				}
			}
		}

		if(shuffler == null)
		{
			shuffler = new Shuffler<Vector2>();
		}

		// Shuffles with a seed from 0 to 999.
		shuffler.ShuffleList(randomIndexList, Random.Range(0, 1000));
	}

	protected Vector2 GetRandomIndex()
	{
		// Returns (0,0) when no pair can be drawn.
		Vector2 randomIndex = new Vector2(0,0);

		if(randomIndexList.Count == 0)
		{
			InitRandomIndices();
		}

		if(randomIndexList.Count > 0)
		{
			randomIndex = randomIndexList[0];
			randomIndexList.RemoveAt(0);
		}

		return randomIndex;
	}
}
