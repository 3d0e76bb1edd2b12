/// <summary>
/// What the next tournament was started with after a lost one: paid off its cooldown, or used a
/// tournament pass.
/// </summary>
public enum TournamentStartOrigin { TournamentCooldown, TournamentWithoutCooldown }
