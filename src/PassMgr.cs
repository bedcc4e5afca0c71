/*
 * Daily pass screen. Claiming grants the reward of the current step, advances passStep and sets
 * passClaimed, which blocks further claims; SResetPass calls DataHandler.ResetPassClaim and
 * redraws. IsClaimable is the one rule behind both the claim button and the badge. Other code
 * reaches the badge, timer and reset through the static methods, which do nothing while no PassMgr
 * exists, except that the reset itself still runs.
 */
using UnityEngine;
using TMPro;
using IVDataFormat;

/// <summary>
/// One step of the Pass table can be claimed each day, in order.
/// </summary>
public class PassMgr : MonoBehaviour
{
    private static PassMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject goBadge;
    TextMeshProUGUI txtTimer;
    TextMeshProUGUI txtStep;

    void Awake()
    {
        curMgr = this;
        txtTimer = canvasUi.transform.Find("txtTimer").GetComponent<TextMeshProUGUI>();
        txtStep = canvasUi.transform.Find("txtStep").GetComponent<TextMeshProUGUI>();
        canvasUi.enabled = false;
    }

    void Start()
    {
        // The badge is set from the loaded data as soon as the managers start, before the screen
        // is ever opened.
        SetBadge(true);
    }

    public static void SUpdateOneSec()
    {
        // The timer text only updates while the screen is shown; RefreshPass sets it when opened.
        if (curMgr != null && curMgr.canvasUi.enabled)
            curMgr.txtTimer.text = FormatString.TextTimeSec(TimeUtils.NextDaySec);
    }

    static bool IsClaimable()
    {
        nPlayContent content = DataHandler.PlayContent;
        // Both must hold: with 10 steps, passStep 9 and passClaimed false allow one more claim,
        // after which passStep reaches 10 and nothing is claimable.
        return !content.passClaimed && content.passStep < DataHandler.GetPassSteps().Length;
    }

    public static void SSetBadge(bool bcheck)
    {
        if (curMgr != null)
            curMgr.SetBadge(bcheck);
    }

    void SetBadge(bool bcheck)
    {
        goBadge.SetActive(bcheck && IsClaimable());
    }

    public static void SResetPass()
    {
        DataHandler.ResetPassClaim();
        if (curMgr != null)
            curMgr.RefreshPass();
    }

    void RefreshPass()
    {
        txtStep.text = FormatString.CombineAll(DataHandler.PlayContent.passStep, "/", DataHandler.GetPassSteps().Length);
        txtTimer.text = FormatString.TextTimeSec(TimeUtils.NextDaySec);
        SetBadge(true);
    }

    public void OpenPass()
    {
        RefreshPass();
        canvasUi.enabled = true;
    }

    public void ClosePass()
    {
        canvasUi.enabled = false;
    }

    public void BtnClaim()
    {
        if (!IsClaimable())
            return;
        nPlayContent content = DataHandler.PlayContent;
        // The step is read at the current index before passStep is raised, so the first claim
        // takes step 0.
        dContentReward step = DataHandler.GetPassSteps()[content.passStep];
        content.passStep++;
        content.passClaimed = true;
        // Progress and the claim flag are saved before the goods are added.
        DataHandler.SaveContent();
        nGoods[] goods = DataHandler.ToGoods(step.rewards, 1);
        // The same goods array is added to the player's goods and then shown in the popup.
        DataHandler.AddGoods(goods, DataHandler.Goods, true);
        GameUIMgr.SOpenPopupGoods(goods, null, null);
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);
        // Redrawing shows the new step count and hides the badge, since passClaimed is now set.
        RefreshPass();
    }
}
