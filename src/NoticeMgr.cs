/*
 * Shows a notice list and a detail view on its own canvas, and static methods reach it through the
 * instance that Awake stores. On the first open, OpenNotice looks up the widgets and fills the
 * scroller with one index per stored notice; on that open and on the first open after SReLocalize,
 * it also asks the server for the notices again. ANoticeSucc stores the server's notices and
 * resizes the index list to match. iLoading is a busy counter: it starts at 1 and Start drops it
 * to 0. Open and close each raise it for their own duration, and a refresh holds it until the
 * reply arrives, so open and close are ignored in the meantime.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using IVDataFormat;
using IVServerFormat;

public class NoticeMgr : MonoBehaviour
{
    private static NoticeMgr curMgr;

    [Header("Notice UI")]
    [SerializeField] GameObject goBtnNotice;
    [SerializeField] Canvas canvasNoticeUI;
    TextMeshProUGUI txtNoticeTitle;
    GameObject goList;
    GameObject goDetail;
    GameObject goBtnClose;
    GameObject goBtnBack;
    TextMeshProUGUI txtDesc;
    TextMeshProUGUI txtNoNotice;
    TextMeshProUGUI txtBigTitle;

    [SerializeField] EScrController escrNotice;

    /// <summary>
    /// Holds positions 0 to n-1 in DataHandler's notice array, not the notices themselves;
    /// ANoticeSucc grows or shrinks it to the server count.
    /// </summary>
    EnhancedUI.SmallList<int> notices;

    /// <summary>
    /// OpenNotice and CloseNotice do nothing while this is above zero.
    /// </summary>
    int iLoading = 1; //Start에서 갱신하지 않도록
    bool bReLocalize = true;
    /// <summary>
    /// Cleared on the first open, after which server replies also resize the list.
    /// </summary>
    bool bInitNeedNotice = true;
    bool bRefreshNotice = true;

    public static void SLocalize(bool bmain)
    {
        if (curMgr != null)
            curMgr.Localize(bmain);
    }

    void Localize(bool bmain)
    {
        // Relabels only the main button and leaves bReLocalize set, so the panel lookups still
        // happen on the next open.
        if (bmain)
        {
            goBtnNotice.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("notice_title");
            return;
        }

        bReLocalize = false;

        Transform trTmp = canvasNoticeUI.transform;

        txtNoticeTitle = trTmp.Find("txtT").GetComponent<TextMeshProUGUI>();
        goList = trTmp.Find("SvNotice").gameObject;
        goDetail = trTmp.Find("SvDetail").gameObject;
        goBtnClose = trTmp.Find("btnClose").gameObject;
        goBtnBack = trTmp.Find("btnBack").gameObject;
        txtDesc = goDetail.transform.Find("txtDesc").GetComponent<TextMeshProUGUI>();
        txtNoNotice = trTmp.Find("txtNoNotice").GetComponent<TextMeshProUGUI>();
        txtBigTitle = trTmp.Find("SvDetailTitle").GetComponent<TextMeshProUGUI>();

        txtNoNotice.text = LocalizationText.GetText("no_notice");
    }

    public static void SReLocalize()
    {
        // Relabels the button at once and defers the panel texts and a fresh server fetch to the
        // next OpenNotice.
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
        curMgr.bRefreshNotice = true;
    }

    public static bool SCloseMenu()
    {
        // Returns true whenever the canvas was enabled, even if CloseNotice returned early because
        // a load was pending.
        return curMgr.CloseMenu();
    }

    bool CloseMenu()
    {
        if (canvasNoticeUI.enabled)
        {
            CloseNotice();

            return true;
        }

        return false;
    }

    void Awake()
    {
        curMgr = this;
        // Hidden at startup; only OpenNotice enables it.
        canvasNoticeUI.enabled = false;
    }

    void Start()
    {
        // Drops the initial count to 0, so OpenNotice works only once Start has run.
        iLoading--;
    }

    public static void SOpenNotice()
    {
        if (curMgr != null)
            curMgr.OpenNotice();
    }

    public void OpenNotice()
    {
        if (iLoading > 0)
            return;

        ++iLoading;
        
        if (bReLocalize)
        {
            Localize(false);
        }

        if (bInitNeedNotice)
        {
            bInitNeedNotice = false;

            // Called after the lookups above, because it uses the list and detail objects.
            CloseDetail();

            dNotice[] listNotice = DataHandler.GetNotices();
            notices = new EnhancedUI.SmallList<int>();
            for (int i = 0; i < listNotice.Length; ++i)
            {
                notices.Add(i);
            }

            this.escrNotice.LoadDatas(notices);
        }

        if (bRefreshNotice)
        {
            bRefreshNotice = false;
            // The request raises iLoading, and the decrement at the end of this method does not
            // undo it, so the counter stays above zero until the reply.
            RefreshNotice();
        }

        canvasNoticeUI.enabled = true;

        // Follows the notices already loaded; a refresh's answer sets it again when it comes.
        if(DataHandler.GetNotices().Length == 0)
        {
            txtNoNotice.gameObject.SetActive(true);
        }
        else
        {
            txtNoNotice.gameObject.SetActive(false);
        }

        SoundMgr.PlaySfx(SoundName.BtnPress);

        --iLoading;
    }

    public void CloseNotice()
    {
        if (!canvasNoticeUI.enabled)
            return;
        if (iLoading > 0)
            return;

        ++iLoading;

        canvasNoticeUI.enabled = false;

        CloseDetail();

        SoundMgr.PlaySfx(SoundName.BtnPress);

        --iLoading;
    }

    public static void SOpenDetail(int index)
    {
        curMgr.OpenDetail(index);
    }

    private void OpenDetail(int index)
    {
        // An index with no notice leaves the view unchanged.
        dNotice info = DataHandler.GetNotice(index);
        if (info == null)
        {
            return;
        }

        txtBigTitle.gameObject.SetActive(true);

        txtBigTitle.text = info.GetTitle();
        txtDesc.text = info.GetMsg();

        goList.SetActive(false);
        goDetail.SetActive(true);
        // The back button replaces close while the detail is open; CloseDetail swaps them back.
        goBtnClose.SetActive(false);
        goBtnBack.SetActive(true);
    }

    public void CloseDetail()
    {
        goList.SetActive(true);
        goDetail.SetActive(false);
        goBtnClose.SetActive(true);
        goBtnBack.SetActive(false);
        txtBigTitle.gameObject.SetActive(false);
        // Also resets the heading text on every return to the list.
        txtNoticeTitle.text = LocalizationText.GetText("notice_title");
    }

    public static void SRefreshNotice()
    {
        if (curMgr != null)
            curMgr.RefreshNotice();
    }

    public void RefreshNotice()
    {
        // Undone only by ANoticeSucc or ANoticeFail.
        ++iLoading;

        SvConnectManager.Instance.RequestSvGet
        (
            true
            , 0
            , UrlApi.GetUrl("game/notice")
            , typeof(IVDataFormat.dNoticeDatas)
            , ANoticeSucc
            , ANoticeFail
            , false
            , true
            , -1
        );
    }

    void ANoticeFail(IVServerFormat.SvError error)
    {
        --iLoading;
    }

    void ANoticeSucc(object result)
    {
        IVDataFormat.dNoticeDatas data = (IVDataFormat.dNoticeDatas)result;
        // A reply with no notice array goes through the failure path, which only releases the
        // counter.
        if (data.sysNotice == null)
        {
            ANoticeFail(new SvError(eErrorCode.NULL_OR_EMPTY));
            return;
        }

        DataHandler.LoadNotice(data.sysNotice);
        // Before the first open, the data is only stored, and the first open builds the list from
        // it.
        if(!bInitNeedNotice)
        {
            txtNoNotice.gameObject.SetActive(data.sysNotice.Length == 0);
            // A changed count reloads the scroller, for example 5 indices and 3 notices drops 2
            // from the end; an equal count only redraws the visible cells.
            if (notices.Count != data.sysNotice.Length)
            {
                while (notices.Count > data.sysNotice.Length) notices.RemoveEnd();
                while (notices.Count < data.sysNotice.Length) notices.Add(notices.Count);

                this.escrNotice.scroller.ReloadData();
            }
            else
            {
                this.escrNotice.scroller.RefreshActiveCellViews();
            }
        }

        --iLoading;
    }
}
