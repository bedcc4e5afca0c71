/*
 * Pet screen with tabs and a cost for adding effects. SMovePet turns an event move type into a tab
 * and opens the screen. The cost shown is worked out from how many EfcAddItem slots are locked,
 * both on open and whenever other code calls SSetEfcAddCost while the screen object exists.
 */
using UnityEngine;
using TMPro;
using IVDataFormat;

public class PetMgr : MonoBehaviour
{
    private static PetMgr curMgr;

    const int I_EfcAddType = 241;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject[] goTabs;
    [SerializeField] EfcAddItem[] efcAddItems;
    TextMeshProUGUI txtEfcAddCost;

    int iTab = 0;
    int iEfcAddCost = 0;

    void Awake()
    {
        curMgr = this;
        txtEfcAddCost = canvasUi.transform.Find("txtEfcAddCost").GetComponent<TextMeshProUGUI>();
        canvasUi.enabled = false;
    }

    /// <summary>
    /// Tab 0 is pet, 1 petSprit.
    /// </summary>
    public static void SMovePet(eEventMoveType type)
    {
        if (curMgr != null)
            curMgr.OpenPet((int)type - (int)eEventMoveType.pet);
    }

    public void OpenPet(int itab)
    {
        iTab = itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        // The player's pet data holds no extra lines, so the slots show empty.
        EfcAddItem.SetLines(efcAddItems, null);
        SetEfcAddCost();
        canvasUi.enabled = true;
    }

    public void ClosePet()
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
        // The locked-slot count is passed with the fixed I_EfcAddType, so locking or unlocking a
        // slot changes the cost only after SSetEfcAddCost or a reopen.
        iEfcAddCost = DataHandler.GetEfcAddCostValue(I_EfcAddType, EfcAddItem.CountLocked(efcAddItems));
        txtEfcAddCost.text = FormatString.TextInt(iEfcAddCost);
    }
}
