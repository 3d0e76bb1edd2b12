namespace Jalbelio.MHInput
{
	/// <summary>
	/// A button goes down, comes up, or has been held down long enough for a long click.
	/// </summary>
	public enum ButtonState
	{
		OnPress,
		OnRelease,
		OnLongClick
	}
}
