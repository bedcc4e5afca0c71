/*
 * Recolors a toggle's image to match its state: white when on, and translucent grey (166/255 grey
 * at 178/255 alpha, about 0.7) when off. The text stays black in both states.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class tglCheck : MonoBehaviour
{
	[SerializeField]
	private Toggle toggle;
	[SerializeField]
	public Image image;
	[SerializeField]
	private TextMeshProUGUI text;

	[SerializeField]
	private Material[] txtMat;
	// Start is called before the first frame update
	void Start()
	{
		// Calling once after subscribing applies the starting state.
		toggle.onValueChanged.AddListener(ColorChange);
		ColorChange(toggle.isOn);
	}

	public virtual void ColorChange(bool isOn)
	{
		if (isOn == true)
		{
			image.color = new Color(1, 1, 1);

			text.color = new Color(0, 0, 0);
		}
		else
		{
			image.color = new Color(166 / 255f, 166 / 255f, 166 / 255f, 178 / 255f);

			text.color = new Color(0, 0, 0);

		}
	}
}
