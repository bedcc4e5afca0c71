/*
 * Keeps one cover screen with a spinning animation, shown while a static counter is above zero and
 * kept across scene loads. Instance and Init look for an active CoverCamera in the scene, or
 * create one from the Resources prefab "CoverCamera". Init also caches the cover object and its
 * animation, so it must run before Hold, Release, Reset or SetCamera. Each Hold adds one to the
 * count and shows the cover. Each Release takes one away, and only a count of zero hides the
 * cover.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoverCamera : MonoBehaviour
{
    private static CoverCamera instance;            // Instance of the CoverCamera
    /// <summary>
    /// Number of Hold calls not yet matched by a Release; for example Hold, Hold, Release leaves 1,
    /// so the cover stays up.
    /// </summary>
    private static int CoverCnt = 0;                // Cnt of Cover
    private GameObject goCover;
    private DOTweenAnimation dtaRotate;            // 타이머 표시 애니매이터

    public static CoverCamera Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType(typeof(CoverCamera)) as CoverCamera;

            if (instance == null)
            {
                var gob = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("CoverCamera"));
                instance = gob.GetComponent<CoverCamera>();
                DontDestroyOnLoad(gob);
            }

            return instance;
        }
    }

    public static bool IsNull()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(CoverCamera)) as CoverCamera;
        }

        if (instance == null)
        {
            return true;
        }
        return false;
    }

    public static void RemoveInstance()
    {
        if (instance == null)
        {
            return;
        }
        // Only the static reference is cleared; the object itself is not destroyed.
        instance = null;
    }

    public static void Init()
    {
        if (instance != null)
        {
            if (instance.goCover == null)
            {
                instance.goCover = instance.gameObject;
                // The animation sits on the first child of the first child.
                instance.dtaRotate = instance.transform.GetChild(0).GetChild(0).GetComponent<DOTweenAnimation>();
            }
            return;
        }

        if (instance == null)
        {
            instance = FindObjectOfType(typeof(CoverCamera)) as CoverCamera;
        }

        if (instance == null)
        {
            var gob = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("CoverCamera"));
            instance = gob.GetComponent<CoverCamera>();
            DontDestroyOnLoad(gob);
        }

        instance.goCover = instance.gameObject;
        instance.dtaRotate = instance.transform.GetChild(0).GetChild(0).GetComponent<DOTweenAnimation>();
    }

    public static void SetCamera(UnityEngine.Camera camui)
    {
        instance.GetComponent<Canvas>().worldCamera = camui;
    }

    public static bool IsOn()
    {
        return (CoverCnt > 0);
    }

    public static void Hold()
    {
        CoverCnt++;
        if (!instance.goCover.activeSelf)
        {
            instance.dtaRotate.DOPlay();
            instance.goCover.SetActive(true);
        }
    }

    public static void Release()
    {
        CoverCnt--;
        // Clamps extra Release calls at 0, so a later Hold still shows the cover.
        if(CoverCnt < 0)
        {
            CoverCnt = 0;
        }
        if (CoverCnt <= 0)
        {
            if (instance.goCover.activeSelf)
            {
                instance.dtaRotate.DOPause();
                instance.goCover.SetActive(false);
            }
        }
    }

    public static void Reset()
    {
        CoverCnt = 0;
        instance.goCover.SetActive(false);
    }
}
