/*
 * Drives an orthographic camera rig through static calls on the last instance that ran Start. The
 * root transform is the wrapper that moves and follows a target within per-zoom bounds. Its first
 * child holds the Camera and is the part that shakes, so shakes and moves change different
 * transforms. InitCamera writes three zoom sizes and their bounds into static arrays shared by all
 * instances. The zoom index, saved with ES3 under "zoom", picks both the orthographic size and the
 * bounds each move uses.
 */
using UnityEngine;
using DG.Tweening;

public class IVCameraController : MonoBehaviour
{
    [SerializeField]
    private int _vibatro = 1;

    protected static IVCameraController curMgr = null;

    [SerializeField]
    protected float sceneWidth = 40;
    [SerializeField]
    protected float[] minZooms = new float[] { 6.5f, 8, 9.5f };
    [SerializeField]
    protected float[] maxZooms = new float[] { 9.5f, 12, 13.5f };

    protected static float[] cameraSize = new float[] { 10, 10, 10 };

    [SerializeField]
    protected float maxX = 25;
    [SerializeField]
    protected float maxY = 25;
    protected static float[] fClampXMin = new float[] { -5, -5, -5 };
    protected static float[] fClampXMax = new float[] { 5, 5, 5 };
    protected static float[] fClampYMin = new float[] { -20, -20, -20 };
    protected static float[] fClampYMax = new float[] { 20, 20, 20 };
    protected int iZoom = 1;


    protected Transform trfWrapper;
    protected Transform trfCamera;
    protected Camera cameraControl;
    protected bool isShake;
    protected Transform trfTarget;
    protected bool bTraceTarget;
    protected bool isShaking;
    protected float saveStrength;
    Tweener twShake;
    protected Vector3 v3MoveTo = Vector3.zero;

    Tweener twcMove;

    void Start()
    {
        curMgr = this;

        trfWrapper = this.transform;
        trfCamera = trfWrapper.GetChild(0);
        cameraControl = trfCamera.GetComponent<Camera>();

        InitCamera();
    }
    void LateUpdate()
    {
        if (cameraControl == null || trfWrapper == null)
            return;

        if (bTraceTarget && trfTarget != null)
            MoveCamera(trfTarget.position);

    }

    protected void InitCamera()
    {
        if (cameraControl == null || trfWrapper == null)
            return;


        #region 카메라 줌 변경
        float ufix = sceneWidth / Screen.width;
        float fAspect = (float)Screen.width / (float)Screen.height;


        // Size is half the view height, chosen so the screen spans sceneWidth across. For example,
        // at 1920x1080 with width 40, 0.5 * (40/1920) * 1080 = 11.25, and the near and far zooms
        // get 9 and 13.5.
        cameraSize[1] = 0.5f * ufix * Screen.height;
        cameraSize[0] = cameraSize[1] * 0.8f;
        cameraSize[2] = cameraSize[1] * 1.2f;

        for (int i = 0; i < cameraSize.Length; i++)
        {

            // minZooms and maxZooms need at least three entries, one per zoom.
            if (cameraSize[i] > maxZooms[i])
                cameraSize[i] = maxZooms[i];
            else if (cameraSize[i] < minZooms[i])
                cameraSize[i] = minZooms[i];

            // Half the view width is size times aspect, so the view edge stops at ±maxX. Size
            // 11.25 at 16:9 is 20 each side, leaving x in -5..5.
            float fclampx = maxX - cameraSize[i] * fAspect;
            fClampXMax[i] = fclampx;
            fClampXMin[i] = fclampx * -1f;

            // Y is shifted down: with 25 - 11.25 = 13.75, y runs from -13.75 to 12.25.
            float fclampy = maxY - cameraSize[i];
            fClampYMax[i] = fclampy - 1.5f;
            fClampYMin[i] = fClampYMax[i] * -1f - 1.5f;

        }

        // The saved index must be 0..2, because it indexes cameraSize and every clamp array.
        iZoom = ES3.Load<int>("zoom", 1);

        cameraControl.orthographicSize = cameraSize[iZoom];
        #endregion

    }

    #region 카메라 셋업
    public static void SSetTarget(Transform trftarget)
    {
        if (curMgr == null)
            return;

        curMgr.trfTarget = trftarget;

    }
    public static void SSetTrace(bool btrace)
    {
        if (curMgr == null)
            return;

        curMgr.bTraceTarget = btrace;

    }

    public static void SShakeCamera(float fduration, float strength, int ivibrato = 100)
    {
        // A shake runs only if shaking was enabled with SSetShake, and during a shake only a
        // stronger one replaces it.
        if (curMgr == null || curMgr.trfCamera == null || !curMgr.isShake)
            return;

        if (strength > curMgr.saveStrength)
        {
            curMgr.isShaking = true;
            curMgr.saveStrength = strength;

            // The weaker shake stops first, so its end cannot cut this one short.
            if (curMgr.twShake != null) curMgr.twShake.Kill();
            // On completion setFalseShake puts the camera back at Global.V3_Camera and zeroes
            // saveStrength, so a shake of any strength can start next.
            curMgr.twShake = curMgr.trfCamera.DOShakePosition(fduration, strength, ivibrato, 90, false, true, ShakeRandomnessMode.Harmonic)
                .OnComplete(curMgr.setFalseShake);
        }


    }

    public void setFalseShake()
    {
        trfCamera.localPosition = Global.V3_Camera;
        isShaking = false;
        saveStrength = 0;
    }

    /// <summary>
    /// 흔들림 기능 사용 여부 설정
    /// </summary>
    public static void SSetShake(bool value)
    {
        curMgr.isShake = value;
    }

    /// <summary>
    /// 흔들림 기능 사용하는지 여부 확인
    /// </summary>
    public static bool SgetShake()
    {
        return curMgr.isShake;
    }

    public static int SChangeZoom()
    {
        if (curMgr == null)
            return 1;

        return curMgr.ChangeZoom();
    }
    protected int ChangeZoom()
    {
        // A zoom change is refused while a timed move plays, and the current index comes back
        // unchanged.
        if (twcMove != null && twcMove.IsPlaying())
            return iZoom;


        iZoom++;
        if (iZoom >= cameraSize.Length)
            iZoom = 0;

        ES3.Save<int>("zoom", iZoom);

        cameraControl.orthographicSize = cameraSize[iZoom];

        // Re-clamps the current position to the new zoom's bounds at once; while tracing,
        // LateUpdate does this on the next frame.
        if(!bTraceTarget)
            MoveCamera(trfWrapper.position);

        return iZoom;
    }
    public static int SGetZoom()
    {
        if (curMgr == null)
            return 1;

        return curMgr.iZoom;
    }


    public static void SMoveToCamera(float fduration, Vector3 v3worldpos)
    {
        if (curMgr == null || curMgr.trfWrapper == null)
            return;

        curMgr.MoveToCamera(fduration, v3worldpos);

    }
    protected void MoveToCamera(float fduration, Vector3 v3worldpos)
    {
        // v3MoveTo keeps the unclamped request, while the tween goes to the point clamped by the
        // current zoom's bounds.
        v3MoveTo = v3worldpos;

        v3worldpos.x = Mathf.Clamp(v3worldpos.x, fClampXMin[iZoom], fClampXMax[iZoom]);
        v3worldpos.y = Mathf.Clamp(v3worldpos.y, fClampYMin[iZoom], fClampYMax[iZoom]);
        v3worldpos.z = trfWrapper.position.z;

        twcMove = trfWrapper.DOMove(v3worldpos, fduration, false);
    }


    public static void SMoveCamera(Vector3 v3worldpos)
    {
        if (curMgr == null || curMgr.trfWrapper == null)
            return;

        curMgr.MoveCamera(v3worldpos);

    }
    protected void MoveCamera(Vector3 v3worldpos)
    {
        v3worldpos.x = Mathf.Clamp(v3worldpos.x, fClampXMin[iZoom], fClampXMax[iZoom]);
        v3worldpos.y = Mathf.Clamp(v3worldpos.y, fClampYMin[iZoom], fClampYMax[iZoom]);
        v3worldpos.z = trfWrapper.position.z;

        trfWrapper.position = v3worldpos;


    }

    /// <summary>
    /// Besides the new X bounds, this reloads the saved zoom and resets the orthographic size.
    /// </summary>
    public static void CameraXRangeChange(int x)
    {
        curMgr.maxX = x;
        curMgr.InitCamera();
    }

    #endregion


}
