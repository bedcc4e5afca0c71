/*
 * Keeps the Spine skeleton handed to SInitSkin, which does nothing until an instance has woken.
 */
using UnityEngine;
using Spine;

public class CustomizeMgr : MonoBehaviour
{
    private static CustomizeMgr curMgr;

    Skeleton skeletonChar;

    void Awake()
    {
        curMgr = this;
    }

    public static void SInitSkin(Skeleton skeleton)
    {
        if (curMgr != null)
            curMgr.skeletonChar = skeleton;
    }
}
