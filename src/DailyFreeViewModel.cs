/// <summary>
/// The shop's row of a free package (daily free or rewarded ad): its button claims the package
/// through the same purchase as a paid row.
/// </summary>
public class DailyFreeViewModel : CurrencyPackageVM
{
}
