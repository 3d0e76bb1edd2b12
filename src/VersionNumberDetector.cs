/*
 * On Start, fills the Text component on the same GameObject with the last commit, config bundle,
 * upper-cased config type, full version and module bundle slug, separated by dashes.
 */
using UnityEngine;
using Jalbelio.Currencies;
using Jalbelio.Events;
using UnityEngine.UI;


	public class VersionNumberDetector : MonoBehaviour {

		// Use this for initialization
		void Start () {
		
			GetComponent<Text>().text = ConfigManager.ConfigVersion.GetLastCommit() + " - " + ConfigManager.ConfigMain.configBundle.ToString() + " - " + ConfigManager.ConfigUrls.configBaseUrls.configType.ToString().ToUpper ()  + " -  " + ConfigManager.ConfigVersion.GetFullVersion () + " - MHModuleBundle:" + MHModuleBundle.GetBuildBundle ().BundleSlug; 
 
		}

	}
