using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// A player's picture: the default avatar the player was given, if any. Avatar views are pooled.
	/// </summary>
	public class AvatarView : BaseAvatarView, IPoolRelease
	{
		public Image picture;
		public Sprite[] defaultAvatars = new Sprite[0];

		public Player player { get; private set; }

		public override void AttachModel(Player player)
		{
			this.player = player;
			if (player.defaultPictureAvatarIndex >= 0 && player.defaultPictureAvatarIndex < defaultAvatars.Length)
			{
				picture.sprite = defaultAvatars[player.defaultPictureAvatarIndex];
			}
		}

		public void ReleaseObject()
		{
			player = null;
			PoolManager.ReleaseObject(gameObject);
		}
	}
}
