namespace Jalbelio.Navigation
{
	// Not valid: the tournament tree has no view in this project, and no code relies on it.
	public class TournamentTreeNode : Node
	{
		public TournamentTreeNode(bool endTransition = false) {}
		public override bool IsValid(object args) { return false; }
		public override void Attach(MHScreen screen, object args) {}
		public override void Deattach(MHScreen screen, object args) {}
		public override string GetFeatureSlug() { return "TournamentTree"; }
	}
}
