/*
 * Shows the skill screen with one tab active at a time. SMoveSkill maps a move type to a tab by
 * its offset from skillActive, and OpenSkill activates only that tab and shows the canvas; an
 * index outside goTabs hides every tab.
 */
using UnityEngine;
using IVDataFormat;

public class SkillMgr : MonoBehaviour
{
    private static SkillMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject[] goTabs;

    int iTab = 0;

    void Awake()
    {
        curMgr = this;
        canvasUi.enabled = false;
    }

    /// <summary>
    /// Tab 0 is skillActive, 1 skillPassive.
    /// </summary>
    public static void SMoveSkill(eEventMoveType type)
    {
        if (curMgr != null)
            curMgr.OpenSkill((int)type - (int)eEventMoveType.skillActive);
    }

    public void OpenSkill(int itab)
    {
        iTab = itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        canvasUi.enabled = true;
    }

    public void CloseSkill()
    {
        canvasUi.enabled = false;
    }
}
