namespace Jalbelio.Tower
{
	/// <summary>
	/// The side of a floor where its stairs lead up to the next floor.
	/// </summary>
	public enum FloorStairPosition
	{
		A,
		B,
		C
	}
}
