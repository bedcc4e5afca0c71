/*
 * Drives the guardian window and the robot object in the scene. Its awakening tab shows guardian
 * 1's extra ability lines in efcAddItems and prices a reroll by how many of those lines are
 * locked. The static methods reach the instance registered in Awake and do nothing before it runs.
 */
using UnityEngine;
using TMPro;
using IVDataFormat;

public class GuardianMgr : MonoBehaviour
{
    private static GuardianMgr curMgr;

    const int I_TabAwaken = 1;
    /// <summary>
    /// Cost row type for guardian rerolls; the character's awakening uses type 0.
    /// </summary>
    const int I_EfcAddType = 250;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject goRobot;
    [SerializeField] GameObject[] goTabs;
    [SerializeField] EfcAddItem[] efcAddItems;
    TextMeshProUGUI txtEfcAddCost;

    int iTab = 0;
    int iEfcAddCost = 0;

    void Awake()
    {
        curMgr = this;
        txtEfcAddCost = canvasUi.transform.Find("txtEfcAddCost").GetComponent<TextMeshProUGUI>();
        goRobot.SetActive(false);
        canvasUi.enabled = false;
    }

    public static void setActiveRobot(bool bactive)
    {
        if (curMgr != null)
            curMgr.goRobot.SetActive(bactive);
    }

    public static bool GetIsOpenAwaken()
    {
        // Closing only disables the canvas, so a closed window reports false even when iTab is
        // still the awakening tab.
        return curMgr != null && curMgr.canvasUi.enabled && curMgr.iTab == I_TabAwaken;
    }

    public void OpenGuardian(int itab)
    {
        iTab = itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        canvasUi.enabled = true;
        if (iTab == I_TabAwaken)
        {
            // The guardian in play is guardian 1.
            nPlayGuardian guardian = DataHandler.GetPlayGuardian(1);
            // A guardian with no record is passed as null lines.
            EfcAddItem.SetLines(efcAddItems, guardian == null ? null : guardian.extras);
            SetEfcAddCost();
        }
    }

    public void CloseGuardian()
    {
        canvasUi.enabled = false;
    }

    public static void SSetEfcAddCost()
    {
        if (curMgr != null)
            curMgr.SetEfcAddCost();
    }

    void SetEfcAddCost()
    {
        iEfcAddCost = DataHandler.GetEfcAddCostValue(I_EfcAddType, EfcAddItem.CountLocked(efcAddItems));
        txtEfcAddCost.text = FormatString.TextInt(iEfcAddCost);
    }
}
