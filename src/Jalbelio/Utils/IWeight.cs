/// <summary>
/// Something WeightUtils can pick, with a chance proportional to its weight.
/// </summary>
public interface IWeight
{
	int GetWeight();
}
