/// <summary>
/// Declares abstract read-write properties for scores, a rank, round counters and a seed, leaving
/// their storage to subclasses; only the lifetime score sum is a double, the rest are ints.
/// </summary>
public abstract class PlayerStorageTowerBase : Jalbelio.Base.MHModel
    {
        public abstract int ScoreCurrentMemory { get; set; }
        public abstract int ScoreCurrentCache { get; set; }
        public abstract int ScoreAllTimeHigh { get; set; }
        public abstract double ScoreLifetimeSum { get; set; }
        public abstract int RankAllTimeHigh { get; set; }
        public abstract int RoundCurrent { get; set; }
        public abstract int RoundStarted { get; set; }
        public abstract int TowerSeed { get; set; }
        public abstract int RoundAllTimeHigh { get; set; }
    }
