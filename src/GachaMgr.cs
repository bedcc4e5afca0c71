/*
 * Opens and closes the summon window, showing only the tab asked for; SMoveGacha reaches the
 * instance registered in Awake.
 */
using UnityEngine;
using IVDataFormat;

public class GachaMgr : MonoBehaviour
{
    private static GachaMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject[] goTabs;

    int iTab = 0;

    void Awake()
    {
        curMgr = this;
        canvasUi.enabled = false;
    }

    /// <summary>
    /// Tabs follow the move types from SummonWeapon to SummonTreasure.
    /// </summary>
    public static void SMoveGacha(eEventMoveType type)
    {
        // SummonWeapon gives tab 0 and SummonTreasure gives tab 3.
        if (curMgr != null)
            curMgr.OpenGacha((int)type - (int)eEventMoveType.SummonWeapon);
    }

    public void OpenGacha(int itab)
    {
        iTab = itab;
        // An index outside goTabs hides every tab.
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        canvasUi.enabled = true;
    }

    public void CloseGacha()
    {
        canvasUi.enabled = false;
    }
}
