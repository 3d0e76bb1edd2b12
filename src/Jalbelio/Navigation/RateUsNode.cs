namespace Jalbelio.Navigation
{
	// Not valid: the rate-us screen has no view in this project (the debug console only asks for it).
	public class RateUsNode : Node
	{
		public override bool IsValid(object args) { return false; }
		public override void Attach(MHScreen screen, object args) {}
		public override void Deattach(MHScreen screen, object args) {}
		public override string GetFeatureSlug() { return "RateUs"; }
	}
}
