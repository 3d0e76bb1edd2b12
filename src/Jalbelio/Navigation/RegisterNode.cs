using Jalbelio.Events;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Registers the node that shows the screens of a type name; a null node registers the name
	/// with no handler of its own.
	/// </summary>
	public class RegisterNode : GameEvent
	{
		public string name;
		public Node node;

		public RegisterNode(string name, Node node)
		{
			this.name = name;
			this.node = node;
		}
	}
}
