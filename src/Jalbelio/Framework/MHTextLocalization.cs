using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the text of its key into the Text beside it as the object is made.
/// </summary>
public class MHTextLocalization : MonoBehaviour
{
	public string localizationKey;

	void Awake()
	{
		GetComponent<Text>().text = Language.Get(localizationKey);
	}
}
