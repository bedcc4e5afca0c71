/*
 * Holds inspector-assigned references to a stat row's icon, level, name, current value, max level
 * and price widgets; the class defines no behaviour.
 */
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharStatItem : MonoBehaviour
{
	[Header("UI")]
	[SerializeField]
	private Image imgIcon;

	[SerializeField]
	private TextMeshProUGUI txtLevel;

	[SerializeField]
	private TextMeshProUGUI txtName;

	[SerializeField]
	private TextMeshProUGUI txtValueCur;

	[SerializeField]
	private TextMeshProUGUI txtMaxLevel;

	[SerializeField]
	private TextMeshProUGUI txtPrice;

	[SerializeField]
	private ButtonIV btnPrice;
}
