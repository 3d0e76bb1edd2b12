public enum ResultType { Won, Won4K, Lost, Lost4K, Draw, Forfeit }

/// <summary>
/// The outcome of a finished game for the local player.
/// </summary>
public interface IEndGameResult
{
	ResultType GetResult();
	bool IsAnyWin();
	bool IsAnyLose();
}
