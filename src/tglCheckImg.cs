/*
 * Overrides the recoloring so the image is black whatever the toggle state, and the text is left
 * unchanged.
 */
using UnityEngine;

public class tglCheckImg : tglCheck
{
	public override void ColorChange(bool isOn)
	{
		image.color = Color.black;
	}
}
