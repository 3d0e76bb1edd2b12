using System;

/// <summary>
/// Training for the single-player tournament: while enabled, its games are dealt only from the
/// easy shuffles.
/// </summary>
[Serializable]
public class SinglePlayerHelperMHModule : MHModule
{
}
