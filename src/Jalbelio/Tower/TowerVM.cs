/*
 * Shows the tower as a fixed set of floor views that scroll upward as rounds are won. Init creates
 * one floor prefab per slot and builds each floor from the current round and the seed, with each
 * floor's stairs starting where the floor below exits. It then parents every floor to its slot. A
 * StartElevatorUp event plays all active elevator tweens together and then moves the bottom floor
 * to the top. In debug builds, a nonzero debugFakeRound drives all of this from timers instead of
 * from the tournament manager.
 */
using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.Tower
{
    [UnityEngine.DisallowMultipleComponent]
	public class TowerVM : MHBehaviour
    {
        public UnityEngine.Transform[] slotPositions;

		protected List<TowerFloorVM> floors;
		protected int maxVisibleFloors;
		protected int currentRound = 1;

		public int debugFakeRound = 0;
		public int towerSeed = 0;

		//********************************************************
		// COMMON FUNCTIONS
		//********************************************************

		void Start()
        {
            base.Start();

            // The debug path makes up a round and a seed, builds after 2 s, and repeats the
            // level-up every 4 s starting at 20 s; it never reads the tournament manager.
            if (UnityEngine.Debug.isDebugBuild && debugFakeRound > 0)
            {
				currentRound = debugFakeRound;
				towerSeed = UnityEngine.Random.Range(1, 65000);
				Invoke("Init", 2.0f);
				InvokeRepeating("StartLevelUpAnimation", 20.0f, 4.0f);
			}
			else
			{
				EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<AlraVex.BaseTournamentManager>>(this, (e) => {
					var tournamentManager = (TowerTournamentManager) e.instance;
					currentRound = tournamentManager.modelAsTower.GetRoundNumber();
					towerSeed = tournamentManager.modelAsTower.GetTowerSeed();
					Init();
				});
			}

			AddListeners();
        }

		protected void AddListeners()
		{
			EventBus.Instance.AddListener<TowerChannel.StartElevatorUp>(this, ev => { StartLevelUpAnimation(); });
		}

		protected void RemoveListeners()
		{
		    EventBus.Instance.RemoveAllListeners(this);
		}

        void OnDestroy()
        {
            RemoveListeners();
        }

		public void Init()
		{ 
			try
			{ 
				// Init builds the floors only once; later calls keep the existing floors.
				if (floors != null && floors.Count > 0)
				{
					return;
				}

				maxVisibleFloors = slotPositions.Length;
				floors = new List<TowerFloorVM>(maxVisibleFloors);

				for (int i = 0; i < maxVisibleFloors; i++)
				{
					EventBus.Instance.Publish<SlotChannel.AttachPrefab>(
						new SlotChannel.AttachPrefab(
							"TowerCommonSkin",
							"TowerFloor",
							"tower_floor",
							(UnityEngine.GameObject instance) => {

								var newFloor = instance.GetComponent<TowerFloorVM>();

								if (newFloor == null)
								{
									UnityEngine.Debug.LogError("TowerFloor prefab does not have TowerFloorVM !");
									return;
								}

								floors.Add(newFloor);
							},
							slotPositions[i].gameObject,
							false
						)
					);
				}

				// Floors are added inside the prefab callbacks, so this count includes only the
				// callbacks that have already run.
				if (floors.Count == 0)
				{
					UnityEngine.Debug.LogError("No floors were generated, abort");
					return;
				}

				// The lowest slot shows the round before the current one, e.g. round 1 gives
				// floors 0, 1, 2 and so on, and floor 0 starts hidden.
				var workingRound = currentRound - 1;
				var previousExitPosition = FloorStairPosition.A;

				foreach (var floor in floors)
				{
					floor.Init();
					floor.Build(workingRound, previousExitPosition, towerSeed);
					previousExitPosition = floor.blueprintLayout.myStairPosition;

					floor.gameObject.SetActive(workingRound > 0);
					++workingRound;
				}

				MoveFloorsToTheirSlot();
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}

		public void StartLevelUpAnimation()
		{
			try
			{ 
				currentRound++;

				var s = DOTween.Sequence();

				var deep = GetComponentsInChildren<DOTweenAnimation>();

				for (int i = 0; i < deep.Length; i++)
				{
					if (deep[i].id == "MOVE_FLOOR_ELEVATOR" && deep[i].isActiveAndEnabled)
					{
						if (deep[i].tween != null)
							deep[i].tween.Kill();

						deep[i].CreateTween();
						// All matching tweens are inserted at time 0 so they play together, and
						// the recycle callback runs after the longest one ends.
						s.Insert(0.0f, deep[i].tween);
					}
				}

				s.AppendCallback(
					() => {
						RecycleBottomToTop();
					});

				s.SetAutoKill(true);
				s.Play();
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}

		public void RecycleBottomToTop()
		{
			try { 
				var bottom = floors[0];
				var top = floors[floors.Count - 1];

				floors.RemoveAt(0);
				floors.Add(bottom);

				// The reused floor is rebuilt one level above the current top and continues its
				// stairs, e.g. floors 3, 4, 5 become 4, 5, 6.
				bottom.Build(top.floorNumber + 1, top.blueprintLayout.myStairPosition, towerSeed);

				MoveFloorsToTheirSlot();
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}

			try { 
				EventBus.Instance.Publish<TowerChannel.ElevatorUpFinished>(new TowerChannel.ElevatorUpFinished());
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}

		protected void MoveFloorsToTheirSlot() {
			for (int i = 0; i < floors.Count; i++)
			{
				// Reparenting while keeping the world position, then setting the local position to
				// zero, snaps each floor onto slot i; floors numbered 0 or lower stay hidden.
				floors[i].transform.SetParent(slotPositions[i].transform, true);
				floors[i].transform.localPosition = UnityEngine.Vector3.zero;
				floors[i].gameObject.SetActive(floors[i].floorNumber > 0);
			}
		}
    }
}
