using Jalbelio.Events;

namespace Jalbelio.Navigation
{
	public class NavigationChannel : GameEvent
	{
		/// <summary>
		/// Shows a screen over the current one, or runs the screens of a meta screen in order;
		/// args reach the nodes of the screens shown.
		/// </summary>
		public class Open : NavigationChannel
		{
			public MHScreen screen;
			public object args;

			public Open(MHScreen screen, object args = null)
			{
				this.screen = screen;
				this.args = args;
			}
		}

		/// <summary>
		/// Detaches the screen and takes it off the stack; if it was on top, navigation goes on.
		/// </summary>
		public class Close : NavigationChannel
		{
			public MHScreen screen;

			public Close(MHScreen screen)
			{
				this.screen = screen;
			}
		}

		/// <summary>
		/// Makes the screen the next one of the current flow.
		/// </summary>
		public class Continue : NavigationChannel
		{
			public MHScreen screen;

			public Continue(MHScreen screen)
			{
				this.screen = screen;
			}
		}

		/// <summary>
		/// Detaches every screen and opens the root screen again.
		/// </summary>
		public class ResetStack : NavigationChannel
		{
		}
	}
}
