namespace Jalbelio.Navigation
{
	/// <summary>
	/// A navigation target. A meta screen stands for the ordered screens of its flow; a real screen
	/// is shown by its registered node, in the layer of its screen type.
	/// </summary>
	public class MHScreen
	{
		public bool isMeta { get; private set; }
		public Manager.ScreenType screenType { get; private set; }

		public MHScreen(bool isMeta, Manager.ScreenType screenType = Manager.ScreenType.Screen)
		{
			this.isMeta = isMeta;
			this.screenType = screenType;
		}
	}
}
