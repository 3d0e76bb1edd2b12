using DRADAFEN;
using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.Currencies.Rewards
{
	/// <summary>
	/// A free reward that can be claimed once per period of real time. The time of the last claim
	/// (unix seconds) is kept in player prefs; a claim is announced as RewardWasClaimed of T.
	/// </summary>
	public abstract class RewardCooldown<T> : MHModel where T : RewardCooldown<T>
	{
		private readonly string lastClaimKey;
		private readonly int periodSeconds;
		private readonly int quantity;

		protected RewardCooldown(string lastClaimKey, int periodSeconds, int quantity) : base()
		{
			this.lastClaimKey = lastClaimKey;
			this.periodSeconds = periodSeconds;
			this.quantity = quantity;
		}

		public int GetQuantity()
		{
			return quantity;
		}

		public int GetSecondsLeft()
		{
			int lastClaim = (int)MHPlayerPrefs.GetPref(PrefType.INT, lastClaimKey, 0);
			return System.Math.Max(0, lastClaim + periodSeconds - DateTimeUtil.GetUnixTimestamp());
		}

		public bool CanBeClaimed()
		{
			return GetSecondsLeft() == 0;
		}

		public void SetLastClaim(int unixTimestamp)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, lastClaimKey, unixTimestamp);
		}

		public void AtClaim(CurrencyPackage package)
		{
			SetLastClaim(DateTimeUtil.GetUnixTimestamp());
			EventBus.Instance.Publish(new CurrenciesChannel.RewardWasClaimed<T>(package));
		}

		public override string ToString()
		{
			return "[" + GetType().Name + "] " + GetSecondsLeft() + "s left";
		}
	}
}
