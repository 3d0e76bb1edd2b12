namespace Jalbelio.Navigation
{
	// Not valid: the nagging screen has no view in this project, and no code relies on it.
	public class NaggingScreenNode : Node
	{
		public override bool IsValid(object args) { return false; }
		public override void Attach(MHScreen screen, object args) {}
		public override void Deattach(MHScreen screen, object args) {}
		public override string GetFeatureSlug() { return "Nagging"; }
	}
}
