/*
 * Shows the current stage's name and number from DataHandler.PlayData.curStage, refreshed only
 * when SRefreshStage is called. The name is the localized text under the key built from "area" and
 * the area number. Both labels are found by name under the canvas in Awake, which leaves the
 * canvas as the scene has it.
 */
using UnityEngine;
using TMPro;

public class StageMgr : MonoBehaviour
{
    private static StageMgr curMgr;

    [SerializeField] Canvas canvasUi;
    TextMeshProUGUI txtStageName;
    TextMeshProUGUI txtStageNum;

    void Awake()
    {
        curMgr = this;
        txtStageName = canvasUi.transform.Find("txtStageName").GetComponent<TextMeshProUGUI>();
        txtStageNum = canvasUi.transform.Find("txtStageNum").GetComponent<TextMeshProUGUI>();
    }

    public static void SRefreshStage()
    {
        if (curMgr != null)
            curMgr.RefreshStage();
    }

    /// <summary>
    /// curStage is area x 100 + stage: 305 is "area3" and 3-5.
    /// </summary>
    void RefreshStage()
    {
        int area = DataHandler.PlayData.curStage / 100;
        int stage = DataHandler.PlayData.curStage % 100;
        txtStageName.text = LocalizationText.GetText(FormatString.CombineAll("area", area));
        txtStageNum.text = FormatString.CombineAll(area, "-", stage);
    }
}
