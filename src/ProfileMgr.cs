/*
 * Shows the profile screen with an icon tab and title tabs, and keeps a badge on while the player
 * owns an icon or title whose id is missing from its seen list in DataHandler.PlayContent. The
 * static SSetBadge and SMoveProfile reach the live instance in curMgr, and do nothing until Awake
 * has set it. Opening a tab adds every owned id it lists to that seen list, saves only if
 * something was added, then recomputes the badge.
 */
using System.Collections.Generic;
using UnityEngine;
using IVDataFormat;

public class ProfileMgr : MonoBehaviour
{
    private static ProfileMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject goBadge;
    [SerializeField] GameObject[] goTabs;

    int iTab = 0;

    void Awake()
    {
        curMgr = this;
        canvasUi.enabled = false;
    }

    void Start()
    {
        SetBadge();
    }

    /// <summary>
    /// Returns true at the first item that is owned (have) and not yet in seen. An empty
    /// dictionary, or one where every owned id is already seen, gives false.
    /// </summary>
    static bool HasNew(Dictionary<int, nPlayItem> owned, List<int> seen)
    {
        foreach (nPlayItem item in owned.Values)
        {
            if (item.have && !seen.Contains(item.id))
                return true;
        }
        return false;
    }

    public static void SSetBadge()
    {
        if (curMgr != null)
            curMgr.SetBadge();
    }

    void SetBadge()
    {
        nPlayContent content = DataHandler.PlayContent;
        goBadge.SetActive(HasNew(DataHandler.GetProfileIcons(), content.seenIcons) || HasNew(DataHandler.GetProfileTitles(), content.seenTitles));
    }

    /// <summary>
    /// Tab 0 is the icons; the title tabs follow the move types from ProfileTitleBattle to
    /// ProfileTitleEtc.
    /// </summary>
    public static void SMoveProfile(eEventMoveType type)
    {
        if (curMgr != null)
            curMgr.OpenProfile((int)type - (int)eEventMoveType.ProfileIcon);
    }

    /// <summary>
    /// What the opened tab lists counts as seen.
    /// </summary>
    public void OpenProfile(int itab)
    {
        iTab = itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        nPlayContent content = DataHandler.PlayContent;
        // Tab 0 reads the icons; every other tab reads the titles, so all title tabs share one
        // seen list.
        Dictionary<int, nPlayItem> owned = iTab == 0 ? DataHandler.GetProfileIcons() : DataHandler.GetProfileTitles();
        List<int> seen = iTab == 0 ? content.seenIcons : content.seenTitles;
        bool bchanged = false;
        foreach (nPlayItem item in owned.Values)
        {
            if (item.have && !seen.Contains(item.id))
            {
                seen.Add(item.id);
                bchanged = true;
            }
        }
        if (bchanged)
            DataHandler.SaveContent();
        SetBadge();
        canvasUi.enabled = true;
    }

    public void CloseProfile()
    {
        canvasUi.enabled = false;
    }
}
