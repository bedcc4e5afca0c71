/*
 * Shows and hides the treasure canvas, which starts hidden, opens only through the static
 * SopenTreasure and closes through CloseTreasure.
 */
using UnityEngine;

public class TreasureMgr : MonoBehaviour
{
    private static TreasureMgr curMgr;

    [SerializeField] Canvas canvasUi;

    void Awake()
    {
        curMgr = this;
        canvasUi.enabled = false;
    }

    public static void SopenTreasure()
    {
        if (curMgr != null)
            curMgr.canvasUi.enabled = true;
    }

    public void CloseTreasure()
    {
        canvasUi.enabled = false;
    }
}
