using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Jalbelio.Events
{
	/// <summary>
	/// The debug menu's functions and the information it shows, on the global bus.
	/// </summary>
	public class DebugChannel : GameEvent
	{
		/// <summary>
		/// A path such as "Magic/Clear magic" puts the function in a submenu.
		/// </summary>
		public class AddDebugFunction : DebugChannel
		{
			public string name;
			public UnityAction function;
		}

		public class AddDebugFunctionWithParam : DebugChannel
		{
			public string name;
			public UnityAction<string> functionWithParam;
			public string defaultParamvalue;
		}

		public class RemoveDebugFunction : DebugChannel
		{
			public string name;
		}

		public class ClearAllDebugFunctions : DebugChannel {}

		/// <summary>
		/// Hands the functions of the submenu on show to the callback.
		/// </summary>
		public class GetAllFunctions : DebugChannel
		{
			public Action<Dictionary<string, UnityAction>> callback;

			public GetAllFunctions(Action<Dictionary<string, UnityAction>> callback)
			{
				this.callback = callback;
			}
		}

		public class EnabledMenu : DebugChannel {}
		public class DisabledMenu : DebugChannel {}

		/// <summary>
		/// Names the modal on show; a set toggle shows or hides the name.
		/// </summary>
		public class CurrentModal : DebugChannel
		{
			public string modalName;
			public bool? toggle;

			public CurrentModal(string modalName, bool? toggle = null)
			{
				this.modalName = modalName;
				this.toggle = toggle;
			}
		}

		public class ShowVolumeButton : DebugChannel {}

		/// <summary>
		/// A value for the info panel, shown under the event's type name.
		/// </summary>
		public class Info<T> : DebugChannel
		{
			public T value;

			public Info(T value)
			{
				this.value = value;
			}
		}

		public class ShuffleID : Info<int> { public ShuffleID(int value) : base(value) {} }
		public class MagicBalance : Info<int> { public MagicBalance(int value) : base(value) {} }
		public class DailyCooldown : Info<int> { public DailyCooldown(int value) : base(value) {} }
		public class Lifetime : Info<int> { public Lifetime(int value) : base(value) {} }
		public class NumPlayedGames : Info<int> { public NumPlayedGames(int value) : base(value) {} }
		public class FTUEStep : Info<string> { public FTUEStep(string value) : base(value) {} }
		public class TournamentWins : Info<int> { public TournamentWins(int value) : base(value) {} }
		public class TournamentsPlayed : Info<int> { public TournamentsPlayed(int value) : base(value) {} }

		public class CrossPromoParams : DebugChannel
		{
			public bool hasFacebook;
			public int magicQty;
			public int diamondsQty;
			public DRADAFEN.PayingStatus payingStatus;
			public int aiLevel;
			public string deviceType;
			public int lifetime;
		}
	}
}
