/*
 * Shows an info panel that lists currencies, one row per id in a fixed list, each with an icon, a
 * name, a description and content text. Awake stores the component in a static field for the
 * static wrappers, caches each row's widgets and hides the canvas. Rows are filled lazily: the
 * first OpenGoodsInfo, or the first one after SReLocalize, runs a full Localize, while
 * Localize(true) only refreshes the heading. CloseMenu closes the panel only when it is shown and
 * reports whether it did.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoodsInfo : MonoBehaviour
{
    public static GoodsInfo curMgr;
    [SerializeField] Canvas canvasUi;
    Transform trfScroll;
    Transform content;

    UnityEngine.UI.Image[] goodsIcon;
    TextMeshProUGUI title;
    TextMeshProUGUI[] txtName;
    TextMeshProUGUI[] txtDesc;
    TextMeshProUGUI[] txtContent;
    [SerializeField] TextMeshProUGUI mainText;

    int[] goodsId;
    int len;

    bool bReLocalize = true;    // 최초 시작은 true로 해놓고 시작.. 번역 SetText 호출은 GameUIMgr.OnLoadComplete 에서..
    int iloading = -1;          // 최초 시작에 한번 로컬라이즈해주고 시작... 실제 GameUIMgr.OnLoadComplete 에서 호출되며, 그때까진 로딩 상태

    private void Awake()
    {
        curMgr = this;
        init();
        canvasUi.enabled = false;
    }

    public static void SLocalize(bool bmain)
    {
        if (curMgr != null)
        {
            curMgr.Localize(bmain);
        }
    }

    public void Localize(bool bmain)
    {
        if(bmain)
        {
            // Main-only mode refreshes the heading and leaves the rows and the bReLocalize flag
            // untouched.
            mainText.text = LocalizationText.GetText("goods_info");
            return;
        }

        if (bReLocalize)
        {
            mainText.text = LocalizationText.GetText("goods_info");
            title.text = LocalizationText.GetText("goods_info");
            for (int i = 0; i < len; ++i)
            {
                int goodsid = goodsId[i];

                // Row i shows goodsId[i]. Its text keys are built from "currency", the id and an
                // optional suffix such as "_desc".
                goodsIcon[i].sprite = AddressableMgr.GetGoodsIcon(goodsid);
                txtName[i].text = LocalizationText.GetText(FormatString.CombineAll("currency", goodsid));
                txtDesc[i].text = LocalizationText.GetText(FormatString.CombineAll("currency", goodsid, "_desc"));
                txtContent[i].text = LocalizationText.GetText(FormatString.CombineAll("currency", goodsid, "_content"));
            }
            bReLocalize = false;
            // Resets the open counter to 0, so the increment that follows in OpenGoodsInfo leaves
            // it at 1.
            iloading = 0;
        }
    }

    public static void SReLocalize()
    {
        // Only the heading updates now; because the flag is set, the rows are rebuilt on the next
        // OpenGoodsInfo. Unlike SLocalize there is no null check, so Awake must have run.
        curMgr.bReLocalize = true;
        curMgr.Localize(true);
    }

    public void init()
    {
        setGoodsId();

        trfScroll = canvasUi.transform.Find("Scroll");
        title = canvasUi.transform.Find("title").GetComponent<TextMeshProUGUI>();
        // The arrays are sized from the id list, so the content object needs at least that many
        // row children.
        len = goodsId.Length;
        goodsIcon = new UnityEngine.UI.Image[len];
        txtName = new TextMeshProUGUI[len];
        txtDesc = new TextMeshProUGUI[len];
        txtContent = new TextMeshProUGUI[len];

        content = trfScroll.transform.GetChild(0).transform.GetChild(0);
        for (int i = 0; i < len; ++i)
        {
            // Each row keeps its icon at child 2 and its name, description and content texts at
            // children 3, 4 and 5.
            goodsIcon[i] = content.GetChild(i).GetChild(2).GetComponent<UnityEngine.UI.Image>();
            txtName[i] = content.GetChild(i).GetChild(3).GetComponent<TextMeshProUGUI>();
            txtDesc[i] = content.GetChild(i).GetChild(4).GetComponent<TextMeshProUGUI>();
            txtContent[i] = content.GetChild(i).GetChild(5).GetComponent<TextMeshProUGUI>();
        }

    }

    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }

    private bool CloseMenu()
    {
        if (canvasUi.enabled)
        {
            CloseGoodsInfo();
            return true; // 꺼졌다
        }
        return false; // 꺼지지 않았다
    }

    public void OpenGoodsInfo()
    {
        // iloading counts opens minus closes, so an open is refused while one is already counted;
        // Localize resets it to 0, so it is counted after.
        if (iloading > 0)
        {
            return;
        }

        if (bReLocalize)
        {
            Localize(false);
        }
        iloading++;

        canvasUi.enabled = true;
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
    }

    public void CloseGoodsInfo()
    {
        canvasUi.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        iloading--;
    }

    private void setGoodsId()
    {
        // Holds 23 ids. Changing the list changes len, and so the number of rows init expects.
        goodsId = new int[] { 1, 11, 12, 13, 14, 17, 18, 15, 16, 19, 1000301, 1000303, 1000302, 1000304, 1000305, 1000700, 1000702, 1000701, 20, 21, 22, 23, 99 };
    }
}
