/*
 * Runs the mission panel for the player's current mission level, and static methods reach it
 * through the instance that Awake stores. Localize looks up every child widget by name and then
 * calls SRefreshMission. SRefreshMission either fills the panel for the level through SetData and
 * checkCurMission, or switches to the all-clear view once the level runs past the mission table.
 * checkCurMission sets isClear, and that flag decides whether btnMission sends the player to
 * content or posts a clear request. A successful reply adds the reward, shows it in a popup and
 * refreshes the panel. itemId, achive and isClear are shared by all of these, and SRefreshMission
 * does nothing until Localize has set isInit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using IVDataFormat;
using IVServerFormat;

public class MissionMgr : MonoBehaviour
{
    /// <summary>
    /// Of the static entry points only SLocalize checks this for null, so the others need Awake to
    /// have run first.
    /// </summary>
    private static MissionMgr curMgr;

    /// <summary>
    /// Root that Localize searches by child name; SOpenMission and SCloseMission toggle its enabled
    /// flag to show or hide the panel.
    /// </summary>
    [SerializeField]
    Canvas canvasUi;


    TextMeshProUGUI txtCond;
    TextMeshProUGUI txtClearRate;
    GoodsItem goods;

    Button btnBubble;
    Button btnBubbleClear;
    TextMeshProUGUI txtBubble;

    RectTransform badge;
    TextMeshProUGUI txtBadge;

    RectTransform inpanel;
    RectTransform allClear;
    TextMeshProUGUI txtComplete;
    TextMeshProUGUI txtTitle;
    TextMeshProUGUI txtDesc;

    Button btnMainPanel;
    Button btnOpenPanel;

    RectTransform rectMainPanel;
    RectTransform imgArrow;
    RectTransform imgArrowRev;

    Animator MainPanelEffect;
    ParticleSystem ptcClear;
    Slider missionProgress;
    /// <summary>
    /// Progress tracker rebuilt from the mission config by SetData, checkCurMission and
    /// ClearMission; SSetMissionMonCnt reads whichever one was built last.
    /// </summary>
    nAchivement achive;
    /// <summary>
    /// Mission id on display, copied from the total record's missionLv by SetData; it is set to 0
    /// in the all-clear view, which makes btnMission ignore presses.
    /// </summary>
    int itemId;


    /// <summary>
    /// Written only by checkCurMission, and left unchanged when the current id has no config.
    /// </summary>
    bool isClear = false;


    /// <summary>
    /// Starts true so the first Localize does the lookups; Localize clears it, so later SLocalize
    /// calls do nothing until SReLocalize sets it again.
    /// </summary>
    private bool ReLocalize = true;
    private bool isInit = false;
    void Awake() 
    {
        curMgr = this;
    }

    public static void SLocalize()
    {
        if (curMgr != null)
            curMgr.Localize();
    }

    public static void SReLocalize()
    {
        // The flag must be set before the call, or Localize would skip the lookups and texts.
        curMgr.ReLocalize = true;
        curMgr.Localize();
    }
    void Localize()
    {
        if (ReLocalize)
        {
            // Set before the refresh at the end of this block, because SRefreshMission returns
            // early while isInit is false.
            isInit = true;
            // MainPanel is found twice, once for its Button and once for its RectTransform; a
            // missing child name makes Find return null and the GetComponent call fail.
            btnMainPanel = canvasUi.transform.Find("MainPanel").GetComponent<Button>();
            btnOpenPanel = canvasUi.transform.Find("btnOpen").GetComponent<Button>();
            rectMainPanel = canvasUi.transform.Find("MainPanel").GetComponent<RectTransform>();

            txtCond = btnMainPanel.transform.Find("txtCond").GetComponent<TextMeshProUGUI>();
            txtClearRate = btnMainPanel.transform.Find("txtClearRate").GetComponent<TextMeshProUGUI>();
            goods = canvasUi.transform.Find("GoodsItem").GetComponent<GoodsItem>();

            btnBubble = btnMainPanel.transform.Find("imgBubble").GetComponent<Button>();
            txtBubble = btnBubble.transform.Find("txtGo").GetComponent<TextMeshProUGUI>();
            txtBubble.text = LocalizationText.GetText("mission_go");

            btnBubbleClear = btnMainPanel.transform.Find("imgBubbleCom").GetComponent<Button>();
            txtBadge = btnBubbleClear.transform.Find("txtReward").GetComponent<TextMeshProUGUI>();
            txtBadge.text = LocalizationText.GetText("mission_clear");


            imgArrow = btnMainPanel.transform.Find("imgArrow").GetComponent<RectTransform>();
            imgArrowRev = btnMainPanel.transform.Find("imgArrowRev").GetComponent<RectTransform>();

            allClear = btnMainPanel.transform.Find("AllClear").GetComponent<RectTransform>();
            txtComplete = canvasUi.transform.Find("txtComp").GetComponent<TextMeshProUGUI>();
            txtComplete.text = LocalizationText.GetText("all_comp");

            txtTitle = allClear.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
            txtDesc = allClear.transform.Find("txtDesc").GetComponent<TextMeshProUGUI>();

            txtTitle.text = LocalizationText.GetText("mission_allclear_title");
            txtDesc.text = LocalizationText.GetText("mission_allclear_desc");


            MainPanelEffect = btnMainPanel.transform.Find("MainPanelEffect").GetComponent<Animator>();

            ptcClear = canvasUi.transform.Find("ptcMissionClear").GetComponent<ParticleSystem>();
            missionProgress = btnMainPanel.transform.Find("sldPanel").GetComponent<Slider>();

            // Runs with ReLocalize still true, after all the widget fields above are assigned.
            SRefreshMission();
            ReLocalize = false;
        }
    }

    void SetData()
    {
        // The mission level itself is used as the mission config id.
        itemId = DataHandler.GetTotalRecord().missionLv;
        dMission mConfig = DataHandler.GetQuestMission(itemId);
        if (mConfig != null)
        {
            achive = new nAchivement(mConfig);
            txtCond.text = FormatString.TextCondition(mConfig.condType, mConfig.condValue);
            txtClearRate.text = FormatString.TextConditionRate(achive);
            // Progress is clamped to the goal before dividing, for example 7 of 10 gives 0.7 and
            // 15 of 10 gives 1.0.
            missionProgress.value = (float)(DataHandler.GetAchievementValue(achive) > achive.condValue ? achive.condValue : DataHandler.GetAchievementValue(achive)) / (float)achive.condValue;
            // A small nonzero ratio is raised to 0.1 so some progress stays visible, for example 3
            // of 100 gives 0.03, which becomes 0.1; a ratio of 0 is left at 0.
            if (curMgr.missionProgress.value != 0 && curMgr.missionProgress.value < 0.1f)
            {
                curMgr.missionProgress.value = 0.1f;
            }
            // For stage-clear missions the ratio above is replaced by the clear count that
            // isClearAchievements returns.
            if (mConfig.condType == eCondition.StageClear)
            {
                int clearCnt = 0;
                clearCnt = DataHandler.isClearAchievements(achive, 0);
                missionProgress.value = clearCnt / 1;
            }
            // Only the first reward is shown, so each config needs at least one entry in rewards.
            goods.SetGoods(mConfig.rewards[0].rewardType, mConfig.rewards[0].rewardId, mConfig.rewards[0].rewardCount);
        }
        else
        {
            // If no config exists for this level, the condition texts are hidden, but the slider
            // and goods keep their old values.
            txtCond.gameObject.SetActive(false);
            txtClearRate.gameObject.SetActive(false);
        }
    }

    public static void SRefreshMission()
    {
        if (curMgr.isInit)
        {
            // The panel fills only in Stage battles while the level is within the table, for
            // example level 30 of 30 missions fills it and level 31 shows all-clear.
            if (DataHandler.GetTotalRecord().missionLv <= DataHandler.GetAllQuestMission().Length && BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
            {
                curMgr.SetData();
                // Must follow SetData, because it reads the itemId that SetData has just written.
                checkCurMission();
                curMgr.allClear.gameObject.SetActive(false);
                curMgr.txtComplete.gameObject.SetActive(false);
                curMgr.btnMainPanel.interactable = true;
            }
            else
            {
                if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
                {
                    // itemId 0 makes btnMission return at once; passing the inverse of
                    // btnOpenPanel's active state keeps the panel in its current fold position.
                    curMgr.itemId = 0;
                    curMgr.allCloseUi();
                    curMgr.FoldOpenCloseUi(!curMgr.btnOpenPanel.gameObject.activeSelf);
                    curMgr.allClear.gameObject.SetActive(true);

                    // Hidden after the fold call, so the all-clear view shows no claim effects
                    // whatever FoldOpenCloseUi did.
                    curMgr.MainPanelEffect.gameObject.SetActive(false);
                    curMgr.ptcClear.gameObject.SetActive(false);
                    curMgr.btnBubbleClear.gameObject.SetActive(false);
                }
                else
                {
                    // In any non-Stage battle, whatever the mission level, only the clear
                    // particles are hidden.
                    curMgr.ptcClear.gameObject.SetActive(false);
                }
            }
        }
    }

    public static void SCloseMission()
    {
        // Disabling the Canvas stops drawing but keeps the objects active, so the cached
        // references stay usable.
        curMgr.canvasUi.enabled = false;
        curMgr.MainPanelEffect.gameObject.SetActive(false);
    }

    public static void SOpenMission()
    {
        curMgr.canvasUi.enabled=true;
        // Rechecked so the claim state reflects progress made while the panel was hidden.
        checkCurMission();
    }
   
   
    /// <summary>
    /// Strips the panel down for the all-clear view; btnBubble and imgArrowRev are left in their
    /// current state.
    /// </summary>
    public void allCloseUi()
    {
        missionProgress.gameObject.SetActive(false);

        txtClearRate.gameObject.SetActive(false);
        txtCond.gameObject.SetActive(false);
        goods.gameObject.SetActive(false);

        btnBubbleClear.gameObject.SetActive(false);

        ptcClear.gameObject.SetActive(false);

        imgArrow.gameObject.SetActive(false);

        btnMainPanel.interactable = false;

        curMgr.MainPanelEffect.gameObject.SetActive(false);
        curMgr.txtComplete.gameObject.SetActive(false);
    }

    /// <summary>
    /// isActive true unfolds the panel to x 0, and false slides it to x -260; btnOpenPanel ends up
    /// active exactly when folded, and checkCurMission and SRefreshMission read it back as the fold
    /// state.
    /// </summary>
    public void FoldOpenCloseUi(bool isActive)
    {
        dMission mConfig = DataHandler.GetQuestMission(itemId);
        if (isActive == false)
        {
            this.rectMainPanel.anchoredPosition = new Vector3(-260, 0, 0);
        }
        else
        {
            this.rectMainPanel.anchoredPosition = new Vector3(0, 0, 0);
        }

        // The click sound plays on every call, including calls from SRefreshMission and
        // AClearMissionSucc.
        SoundMgr.PlaySfx(SoundName.BtnPress);

        // While a reward can be claimed, the particles stay on in both positions, and the claim
        // bubble appears only when the panel is open.
        if (isClear && DataHandler.GetTotalRecord().missionLv <= DataHandler.GetAllQuestMission().Length)
        {

            if (isActive == true)
            {
                btnBubble.gameObject.SetActive(false);
                btnBubbleClear.gameObject.SetActive(true);
                ptcClear.gameObject.SetActive(true);
            }
            else
            {
                btnBubble.gameObject.SetActive(false);
                btnBubbleClear.gameObject.SetActive(false);
                ptcClear.gameObject.SetActive(true);
            }
        }
        else
        {
            if (isActive == true)
            {
                btnBubble.gameObject.SetActive(true);
            }
            else
            {
                btnBubble.gameObject.SetActive(false);
                btnBubbleClear.gameObject.SetActive(false);
                ptcClear.gameObject.SetActive(false);
            }
        }

        // Shown when folded, but the check below hides it again whenever the current id has a
        // config, so it appears only when folded with no current mission.
        txtComplete.gameObject.SetActive(!isActive);

        if (isActive == true)
        {
            if (DataHandler.GetQuestMission(curMgr.itemId) != null)
            {
                // An open panel whose mission has no move target and is not claimable shows no go
                // bubble, because pressing it would go nowhere.
                if (DataHandler.GetQuestMission(curMgr.itemId).moveType == eEventMoveType.None && !isClear)
                {
                    btnBubble.gameObject.SetActive(false);
                }
               
            }
            else
            {
                btnBubble.gameObject.SetActive(false);
            }
        }

        if(DataHandler.GetQuestMission(curMgr.itemId) != null)
        {
            txtComplete.gameObject.SetActive(false);
        }


        btnMainPanel.interactable = isActive;
        btnOpenPanel.gameObject.SetActive(!isActive);
        imgArrow.gameObject.SetActive(isActive);
        imgArrowRev.gameObject.SetActive(!isActive);
    }

    void AClearMissionSucc(object result, object request)
    {
        // Any result that is not a cQuestMissionReturn goes through the failure path, which only
        // releases the camera cover.
        cQuestMissionReturn mission = result as cQuestMissionReturn;
        if (mission == null)
        {
            AClearMissionFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.AddRecord(eCondition.MissionClearLv, 1);

        // itemId still names the mission just cleared, because SRefreshMission runs only after the
        // reward is built.
        dMission mConfig = DataHandler.GetQuestMission(itemId);
        nGoods[] goodsList = { new nGoods{propertyType = mConfig.rewards[0].rewardType, propertyId = mConfig.rewards[0].rewardId, propertyCount = mConfig.rewards[0].rewardCount } };

        DataHandler.AddGoods(goodsList, mission.playCurrency, true);

        GameUIMgr.SOpenPopupGoods
        (
            goodsList
            , null
            , null
        );
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);

        // Opens the panel before the refresh, so the refresh draws the next mission in the
        // unfolded layout.
        FoldOpenCloseUi(true);
        SRefreshMission();
        // Balances the Hold in ClearMission.
        CoverCamera.Release();
    }

    void AClearMissionFail(SvError error, object request)
    {
        // Nothing else is rolled back, so isClear stays true and the player can press again to
        // retry.
        CoverCamera.Release();
    }

    public void btnMission()
    {
        
        // Presses are ignored in the all-clear view (itemId 0) and past the table, for example id
        // 31 when there are 30 missions.
        if (itemId > DataHandler.GetAllQuestMission().Length  || itemId == 0)
        {
            return;
        }

        if (isClear != true)
        {
            MoveContent();
            SoundMgr.PlaySfx(SoundName.BtnPress);
        }
        else
        {
            // When unsaved data is pending, this press only starts the save, and no clear request
            // is sent in this branch.
            if (DataHandler.IsNeedDataSave)
            {
                SingleMgr.SaveDataMission();
            }
            else
            {
                ClearMission();
            }
        }
    }

    public static void SClearMission()
    {
        curMgr.ClearMission();
    }

    void ClearMission()
    {
        // The cover is held before the check; each path releases it, either in the else branch or
        // in one of the two server callbacks.
        CoverCamera.Hold();
        dMission mConfig = DataHandler.GetQuestMission(curMgr.itemId);
        // Rebuilt so the clear check runs on current progress instead of the tracker cached at the
        // last refresh.
        curMgr.achive = new nAchivement(mConfig);

        if (DataHandler.isClearAchievements(curMgr.achive) > 0)
        {
            nIdCnt send = new nIdCnt();
            SvConnectManager.Instance.RequestSvPost
            (
                true
                , 0
                , UrlApi.GetUrl("mission")
                , typeof(cQuestMissionReturn)
                , AClearMissionSucc
                , AClearMissionFail
                , send
                , false
                , true
                , -1
            );
        }
        else
        {
            CoverCamera.Release();
        }

    }

    /// <summary>
    /// Applies the same clamp and 0.1 minimum as SetData, but without the stage-clear override.
    /// </summary>
    public static void SSetMissionMonCnt()
    {
        curMgr.txtClearRate.text = FormatString.TextConditionRate(curMgr.achive);
        curMgr.missionProgress.value = (float)(DataHandler.GetAchievementValue(curMgr.achive) > curMgr.achive.condValue ? curMgr.achive.condValue : DataHandler.GetAchievementValue(curMgr.achive)) / (float)curMgr.achive.condValue;
        if (curMgr.missionProgress.value != 0 && curMgr.missionProgress.value < 0.1f)
        {
            curMgr.missionProgress.value = 0.1f;
        }
    }

    void MoveContent()
    {
        // No config means no move, for example when itemId is 0.
        if (DataHandler.GetQuestMission(itemId) != null)
        {
            SingleMgr.MoveContent(DataHandler.GetQuestMission(itemId).moveType);
        }
    }

    public static void checkCurMission()
    {
        // Reads itemId, so this relies on SetData having set it for the current level.
        dMission mConfig = DataHandler.GetQuestMission(curMgr.itemId);

        if (mConfig != null)
        {
            curMgr.achive = new nAchivement(mConfig);
            // A mission counts as claimable only if some clear is reported and the level is still
            // within the table.
            if (DataHandler.isClearAchievements(curMgr.achive) > 0 && DataHandler.GetTotalRecord().missionLv <= DataHandler.GetAllQuestMission().Length)
            {
                curMgr.isClear = true;
                // btnOpenPanel is inactive when the panel is open, so an open panel shows the
                // claim bubble and a folded one shows only the particles.
                if (curMgr.btnOpenPanel.gameObject.activeSelf == false)
                {
                    curMgr.btnBubble.gameObject.SetActive(false);
                    curMgr.btnBubbleClear.gameObject.SetActive(true);
                    curMgr.ptcClear.gameObject.SetActive(true);
                }
                else
                {
                    curMgr.btnBubbleClear.gameObject.SetActive(false);
                    curMgr.ptcClear.gameObject.SetActive(true);
                    curMgr.btnBubble.gameObject.SetActive(false);
                }

                curMgr.MainPanelEffect.gameObject.SetActive(true);
                  
            }
            else
            {
                curMgr.isClear = false;
                
                if (curMgr.btnOpenPanel.gameObject.activeSelf == false)
                {
                    curMgr.btnBubble.gameObject.SetActive(true);
                    curMgr.btnBubbleClear.gameObject.SetActive(false);
                    curMgr.ptcClear.gameObject.SetActive(false);

                }
                else
                {
                    curMgr.btnBubble.gameObject.SetActive(false);
                    curMgr.btnBubbleClear.gameObject.SetActive(false);
                    curMgr.ptcClear.gameObject.SetActive(false);
                }


                // A mission with no move target never shows the go bubble, even when the panel is
                // open.
                if (mConfig.moveType == eEventMoveType.None)
                {
                    curMgr.btnBubble.gameObject.SetActive(false);
                }
            }
        }
    }
}
