using UnityEngine;
using Spine;

/// <summary>
/// The costume screen's manager. It keeps the battle character's skeleton, which the costume
/// changes are made on.
/// </summary>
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
