/*
 * Each tower value is read from and written straight to the player prefs under the prefix plus its
 * name, with no copy held in the object. Every write then rebuilds the whole tower document from
 * the prefs and publishes it, so the mirror matches what is stored.
 */
using System.Globalization;
using SimpleJSON;
using Jalbelio.Events;

/// <summary>
/// The tower's values kept in the player prefs, so they survive a restart; each change is also
/// mirrored into the player document under "tower". A fresh install starts at round 1 on a new
/// seed.
/// </summary>
public class PlayerStorageTowerCacheAndCIL : PlayerStorageTowerBase
{
	/// <summary>
	/// The key the mirrored data is published under.
	/// </summary>
	public const string documentKey = "tower";
	private const string prefPrefix = "ppKeyTower";

	public PlayerStorageTowerCacheAndCIL()
	{
		// Only a missing seed pref gets a new seed. Range with int bounds excludes the top, giving
		// 1 to 9999, and this write also publishes a first mirror.
		if (!MHPlayerPrefs.HasKey(prefPrefix + "TowerSeed"))
		{
			TowerSeed = UnityEngine.Random.Range(1, 10000);
		}
		EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>(this));
	}

	public override int ScoreCurrentMemory { get { return Get("ScoreCurrentMemory", 0); } set { Set("ScoreCurrentMemory", value); } }
	public override int ScoreCurrentCache { get { return Get("ScoreCurrentCache", 0); } set { Set("ScoreCurrentCache", value); } }
	public override int ScoreAllTimeHigh { get { return Get("ScoreAllTimeHigh", 0); } set { Set("ScoreAllTimeHigh", value); } }
	public override int RankAllTimeHigh { get { return Get("RankAllTimeHigh", 0); } set { Set("RankAllTimeHigh", value); } }
	/// <summary>
	/// A fresh install reads round 1; the other values read 0.
	/// </summary>
	public override int RoundCurrent { get { return Get("RoundCurrent", 1); } set { Set("RoundCurrent", value); } }
	public override int RoundStarted { get { return Get("RoundStarted", 0); } set { Set("RoundStarted", value); } }
	public override int TowerSeed { get { return Get("TowerSeed", 0); } set { Set("TowerSeed", value); } }
	public override int RoundAllTimeHigh { get { return Get("RoundAllTimeHigh", 0); } set { Set("RoundAllTimeHigh", value); } }

	/// <summary>
	/// Stored as text in invariant culture with the round-trip "R" format, so the double reads back
	/// as exactly the value written.
	/// </summary>
	public override double ScoreLifetimeSum
	{
		get { return double.Parse((string)MHPlayerPrefs.GetPref(PrefType.STRING, prefPrefix + "ScoreLifetimeSum", "0"), CultureInfo.InvariantCulture); }
		set
		{
			MHPlayerPrefs.SetPref(PrefType.STRING, prefPrefix + "ScoreLifetimeSum", value.ToString("R", CultureInfo.InvariantCulture));
			Mirror();
		}
	}

	private int Get(string name, int defaultValue)
	{
		return (int)MHPlayerPrefs.GetPref(PrefType.INT, prefPrefix + name, defaultValue);
	}

	private void Set(string name, int value)
	{
		MHPlayerPrefs.SetPref(PrefType.INT, prefPrefix + name, value);
		Mirror();
	}

	/// <summary>
	/// ScoreCurrentCache is not among the eight mirrored values and stays only in the prefs.
	/// </summary>
	private void Mirror()
	{
		JSONClass data = new JSONClass();
		data["score_current"] = new JSONData(ScoreCurrentMemory);
		data["score_all_time_high"] = new JSONData(ScoreAllTimeHigh);
		data["score_lifetime_sum"] = new JSONData(ScoreLifetimeSum);
		data["rank_all_time_high"] = new JSONData(RankAllTimeHigh);
		data["round_current"] = new JSONData(RoundCurrent);
		data["round_started"] = new JSONData(RoundStarted);
		data["round_all_time_high"] = new JSONData(RoundAllTimeHigh);
		data["tower_seed"] = new JSONData(TowerSeed);
		EventBus.Instance.Publish(new PlayerPropertiesChannel.TowerServerDataUpdated(documentKey, data));
	}
}
