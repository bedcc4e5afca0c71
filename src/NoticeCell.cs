using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EnhancedUI.EnhancedScroller;
using IVDataFormat;

public class NoticeCell : EnhancedScrollerCellView
{
    [SerializeField] TextMeshProUGUI txtTitle;
    [SerializeField] Button btnCell;

    int iIndex = -1;

    void Awake()
    {
        btnCell.onClick.AddListener(BtnOpenDetail);
    }

    /// <summary>
    /// index is the notice's place in DataHandler's notice list.
    /// </summary>
    public void SetData(int index)
    {
        iIndex = index;
        RefreshCellView();
    }

    /// <summary>
    /// Reads the notice again, so a refresh after new notices arrive shows the new title.
    /// </summary>
    public override void RefreshCellView()
    {
        dNotice notice = DataHandler.GetNotice(iIndex);
        txtTitle.text = notice == null ? "" : notice.GetTitle();
    }

    public void BtnOpenDetail()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        NoticeMgr.SOpenDetail(iIndex);
    }
}
