/*
 * Shows the quest screen, pays out daily and repeat quests, and keeps a badge on while any quest
 * can be claimed. A daily quest can be claimed while its id is not in PlayContent.dailyQuestClear
 * and its achievement check returns more than 0; a repeat quest pays as many claims as its check
 * reports. When DataHandler.IsNeedDataSave is set, the buttons hand the claim to SingleMgr, and
 * the static SClearDailyQuest and SClearRepeatQuest run the same clear from outside; otherwise the
 * buttons clear at once. Both clear paths check the claim again before paying, and GiveRewards
 * multiplies the rewards by the count and refreshes the badge.
 */
using UnityEngine;
using IVDataFormat;

/// <summary>
/// Daily quests pay once a day; repeat quests pay once for every condValue reached.
/// </summary>
public class QuestMgr : MonoBehaviour
{
    private static QuestMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject goBadge;

    void Awake()
    {
        curMgr = this;
        canvasUi.enabled = false;
    }

    void Start()
    {
        SetBadge();
    }

    static nAchivement DailyAchive(dMission quest)
    {
        return new nAchivement(eContentType.DailyQuest, quest.condType, quest.condValue, quest.id);
    }

    /// <summary>
    /// The claims ready for a repeat quest; its record is made first, as the check reads it.
    /// </summary>
    static int GetRepeatReady(dMission quest)
    {
        DataHandler.GetPlayQuestRepeat(quest.id);
        return DataHandler.isClearAchievements(new nAchivement(eContentType.RepeatQuest, quest.condType, quest.condValue, quest.id));
    }

    static bool IsDailyClaimable(dMission quest)
    {
        // The clear list is tested first, so a quest already paid today never reaches the
        // achievement check.
        return !DataHandler.PlayContent.dailyQuestClear.Contains(quest.id) && DataHandler.isClearAchievements(DailyAchive(quest)) > 0;
    }

    void SetBadge()
    {
        bool bready = false;
        foreach (dMission quest in DataHandler.GetDailyQuests())
            bready |= IsDailyClaimable(quest);
        // Each repeat quest goes through GetRepeatReady, which also creates its record if none
        // exists yet.
        foreach (dMission quest in DataHandler.GetRepeatQuests())
            bready |= GetRepeatReady(quest) > 0;
        goBadge.SetActive(bready);
    }

    /// <summary>
    /// The day's record the daily quests count from was started again by DataHandler.ResetPass.
    /// </summary>
    public static void SRefreshQuest()
    {
        // The clear list is reset even when no instance is live; only the badge refresh needs one.
        DataHandler.ResetDailyQuestClear();
        if (curMgr != null)
            curMgr.SetBadge();
    }

    public void OpenQuest()
    {
        SetBadge();
        canvasUi.enabled = true;
    }

    public void CloseQuest()
    {
        canvasUi.enabled = false;
    }

    public void BtnDailyQuest(int id)
    {
        if (DataHandler.IsNeedDataSave)
            SingleMgr.SaveDataDQuest(id);
        else
            ClearDailyQuest(id);
    }

    public void BtnRepeatQuest(int id)
    {
        dMission quest = DataHandler.GetRepeatQuest(id);
        if (quest == null)
            return;
        // The ready count is read here and passed on, then capped again in ClearRepeatQuest.
        int cnt = GetRepeatReady(quest);
        if (cnt <= 0)
            return;
        if (DataHandler.IsNeedDataSave)
            SingleMgr.SaveDataRQuest(id, cnt);
        else
            ClearRepeatQuest(id, cnt);
    }

    public static void SClearDailyQuest(int id)
    {
        if (curMgr != null)
            curMgr.ClearDailyQuest(id);
    }

    void ClearDailyQuest(int id)
    {
        dMission quest = DataHandler.GetDailyQuest(id);
        if (quest == null || !IsDailyClaimable(quest))
            return;
        // The id is stored and saved before the rewards are paid, so a second press fails
        // IsDailyClaimable.
        DataHandler.PlayContent.dailyQuestClear.Add(id);
        DataHandler.SaveContent();
        DataHandler.AddRecord(eCondition.DailyQuestClear, 1);
        GiveRewards(quest.rewards, 1);
    }

    public static void SClearRepeatQuest(int id, int cnt)
    {
        if (curMgr != null)
            curMgr.ClearRepeatQuest(id, cnt);
    }

    void ClearRepeatQuest(int id, int cnt)
    {
        dMission quest = DataHandler.GetRepeatQuest(id);
        if (quest == null)
            return;
        // The requested count is capped by what is ready now. Example: a request for 3 when 2 are
        // ready pays 2, and when 0 are ready nothing is paid.
        cnt = Mathf.Min(cnt, GetRepeatReady(quest));
        if (cnt <= 0)
            return;
        DataHandler.GetPlayQuestRepeat(id).totalCnt += cnt;
        GiveRewards(quest.rewards, cnt);
    }

    void GiveRewards(nReward[] rewards, int times)
    {
        nGoods[] goods = DataHandler.ToGoods(rewards, times);
        DataHandler.AddGoods(goods, DataHandler.Goods, true);
        GameUIMgr.SOpenPopupGoods(goods, null, null);
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);
        SetBadge();
    }
}
