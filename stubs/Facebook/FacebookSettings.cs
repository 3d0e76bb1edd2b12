// Stand-in for the Facebook SDK's settings asset (Facebook.Unity): the app id read from Resources/FacebookSettings.
using UnityEngine;

namespace Facebook.Unity
{
	public class FacebookSettings : ScriptableObject
	{
		[SerializeField]
		private string appId = string.Empty;

		public static string AppId
		{
			get
			{
				FacebookSettings settings = Resources.Load("FacebookSettings") as FacebookSettings;
				return settings == null ? string.Empty : settings.appId;
			}
		}
	}
}
