using UnityEngine;
using TMPro;
using IVDataFormat;

/// <summary>
/// The guardian screen (growth and awakening tabs, with the price of rerolling the awakening's
/// extra effects) and the guardian robot shown in the guardian dungeon.
/// </summary>
public class GuardianMgr : MonoBehaviour
{
    private static GuardianMgr curMgr;

    const int I_TabAwaken = 1;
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

    /// <summary>
    /// True while the guardian screen shows its awakening tab.
    /// </summary>
    public static bool GetIsOpenAwaken()
    {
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

    /// <summary>
    /// A reroll of the awakening's extra effects costs more for each locked line.
    /// </summary>
    void SetEfcAddCost()
    {
        iEfcAddCost = DataHandler.GetEfcAddCostValue(I_EfcAddType, EfcAddItem.CountLocked(efcAddItems));
        txtEfcAddCost.text = FormatString.TextInt(iEfcAddCost);
    }
}
