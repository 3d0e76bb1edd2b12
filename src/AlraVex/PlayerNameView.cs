using UnityEngine.UI;
using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// Shows a player's first name in its Text.
	/// </summary>
	public class PlayerNameView : MHBehaviour
	{
		public void AttachModel(Player player)
		{
			GetComponent<Text>().text = player.GetFirstName();
		}
	}
}
