using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Base;

namespace Jalbelio.Tower
{
	/// <summary>
	/// One floor of the tower: its number and the stairs leading up from it. The stairs leave on a
	/// side other than the one the floor below exits on, picked from the tower's seed and the floor
	/// number, so the same tower always builds the same.
	/// </summary>
	public class TowerFloorVM : MHBehaviour
	{
		public class Layout
		{
			public FloorStairPosition myStairPosition;
		}

		public Text floorNumberText;
		/// <summary>One object per FloorStairPosition, in the enum's order.</summary>
		public GameObject[] stairs = new GameObject[0];

		public int floorNumber { get; private set; }
		public Layout blueprintLayout { get; private set; }

		public void Init()
		{
			blueprintLayout = new Layout();
		}

		public void Build(int floorNumber, FloorStairPosition previousExitPosition, int towerSeed)
		{
			this.floorNumber = floorNumber;
			int exit = new System.Random(towerSeed * 1000 + floorNumber).Next(stairs.Length - 1);
			if (exit >= (int)previousExitPosition)
				exit++;
			blueprintLayout.myStairPosition = (FloorStairPosition)exit;

			floorNumberText.text = floorNumber.ToString();
			for (int i = 0; i < stairs.Length; i++)
			{
				stairs[i].SetActive(i == exit);
			}
		}
	}
}
