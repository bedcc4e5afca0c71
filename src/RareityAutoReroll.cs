/*
 * Checkbox row that hands its serialized rarity to EnhanceMgr.SetAutoRareity on each click and
 * shows the label in yellow while the toggle is on. Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using IVDataFormat;

public class RareityAutoReroll : MonoBehaviour
{
    [SerializeField] eRarity rareity;

    private TextMeshProUGUI txtName;
    private Toggle checkBox;

    public void Init()
    {
        txtName = transform.Find("txtAbility").
            GetComponent<TextMeshProUGUI>();
        checkBox = transform.Find("CheckBox")
            .GetComponent<Toggle>();
        CheckTextColor();

    }

    public void Localize()
    {

        // Only Legend and Mystic get a label; other rarities keep their current text.
        switch (rareity)
        {
            case eRarity.Legend:
                txtName.text = LocalizationText.GetText("awaken_grade_hero_up");
                break;
            case eRarity.Mystic:
                txtName.text = LocalizationText.GetText("awaken_grade_mystic");
                break;
        }
    }

    public void CheckBoxClick()
    {
        EnhanceMgr.SetAutoRareity(rareity);
        CheckTextColor();

    }

    public void CheckTextColor()
    {
        if (checkBox.isOn)
            txtName.color = Global.CLR_TextYellow;
        else
            txtName.color = Global.CLR_White;

    }


}
