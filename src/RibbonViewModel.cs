/*
 * Turns on one named background of a ribbon and can set its title text. Throws if the ribbon lacks
 * the expected child objects.
 */
using Jalbelio.Base;
using UnityEngine;
using UnityEngine.UI;

public class RibbonViewModel : MHBehaviour
{
	public enum Backgrounds
	{
		TournamentRed,
		GameResultWin,
		GameResultLose,
		GameResultDraw,
		CrossPromo
	}

	public void Init(string text, Backgrounds backgroundName)
    {
        // The child name comes from the enum name; GameResultWin looks up BackgroundGameResultWin.
        Transform backgroundObject = gameObject.transform.Find("Background" + backgroundName);

        if (backgroundObject == null)
        {
            throw new UnityException("Ribbon view malformed, cannot find Background" + backgroundName);
        }

        // A null or empty text leaves the existing title unchanged and skips the TitleText lookup.
        if (text != null &&
            text.Length > 0)
        {
            Transform title = backgroundObject.Find("TitleText");
            if (title == null)
            {
                throw new UnityException("Ribbon view malformed, cannot find text in " + backgroundName);
            }

            title.gameObject.GetComponent<Text>().text = text;
        }

		backgroundObject.gameObject.SetActive(true);
	}
}
