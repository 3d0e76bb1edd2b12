using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// A view showing a player's picture.
	/// </summary>
	public abstract class BaseAvatarView : MHBehaviour
	{
		public abstract void AttachModel(Player player);
	}
}
