/*
 * Applies one of three configured colors, or any given color, to an optional Text and an optional
 * Image; a null reference is skipped, so either can stay unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Base;

public class ChangeColor : MHBehaviour {

	public Text toChangeText;
	public Image toChangeImage;
	public Color color1;
	public Color color2;
	public Color color3;

	public void ChangeToColor1() {
		this.ChangeToColor(color1);
	}

	public void ChangeToColor2() {
		this.ChangeToColor(color2);
	}

	public void ChangeToColor3() {
		this.ChangeToColor(color3);
	}

	public void ChangeToColor(Color newColor) {
		if(toChangeText != null) {
			toChangeText.color = newColor;
		}
		if(toChangeImage != null) {
			toChangeImage.color = newColor;
		}
	}
}
