/// <summary>
/// Lists the five kinds a tournament can be, one value each.
/// </summary>
public enum TournamentType { Normal, Practice, SinglePlayer, StartAndWin, Tower }
