/*
 * Navigation node that accepts any args as valid, shows the tests/EndGamePopup resource as a modal
 * for the screen when attached, and does nothing on detach.
 */
using UnityEngine;

using Jalbelio.Base;
using AlraVex;
using Jalbelio.Events;

namespace Jalbelio.Navigation
{
	public class MenuNavNode : Node
	{
		public MenuNavNode () : base ()
		{
		}

		public override bool IsValid (object args)
		{
			return true;
		}

		public override void Attach (MHScreen screen, object args)
		{
			this.screen = screen;
			AttachModalWithCallback (GetResourceSlug ("tests/EndGamePopup"), screen);
		}

		public override void Deattach (MHScreen screen, object args)
		{
		}

		public override string GetFeatureSlug ()
		{
			return "menu_nav";
		}
	}
}
