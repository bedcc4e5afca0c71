/*
 * Keeps a UI element pinned above a world-space target. SetCameraTarget stores both cameras, the
 * parent rect and the target, and LateUpdate re-projects the position every frame, so the element
 * follows targets after they move in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class IVTraceTarget : MonoBehaviour
{
	protected Camera camMain;
	protected Camera camUI;
	protected Transform trfTarget;
	protected RectTransform trfParent;
	protected RectTransform trfSelf;
	protected float fOffsetY;

	public virtual void SetCameraTarget(Camera cammain, Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
	{
		camMain = cammain;
		camUI = camui;
		trfParent = trfpr;
		trfTarget = trftarget;
		trfSelf = GetComponent<RectTransform>();
		
		fOffsetY = foffsety;
	}

	protected void SetPosition()
	{
		// Assigning to a Vector2 drops the target's z, so the world point projected is (x, y +
		// offset, 0).
		Vector2 vecPosition = trfTarget.position;
		vecPosition.y += fOffsetY;

		Vector2 vecAnchor;

		Vector2 vecScreen = camMain.WorldToScreenPoint(vecPosition);

		// The screen point is converted into the parent rect's local space through the UI camera.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(trfParent, vecScreen, camUI, out vecAnchor);

		trfSelf.localPosition = vecAnchor;
	}

	public void ReSetoffsetY(IVDataFormat.eMonsterType type)
    {
        // Offsets are in world units: 2.5 for small, 3.5 for medium and 5.5 for big. Object types
        // match the monster type of the same size, and any other type gets 2.2.
        switch (type)
        {
            case IVDataFormat.eMonsterType.SmalllMonster:
                fOffsetY = 2.5f;
                break;
            case IVDataFormat.eMonsterType.MediumMonster:
                fOffsetY = 3.5f;
                break;
            case IVDataFormat.eMonsterType.BigMonster:
                fOffsetY = 5.5f;
                break;
			case IVDataFormat.eMonsterType.SmallObject:
				fOffsetY = 2.5f;
				break;
			case IVDataFormat.eMonsterType.MediumObject:
				fOffsetY = 3.5f;
				break;
			case IVDataFormat.eMonsterType.BigObject:
				fOffsetY = 5.5f;
				break;
			default:
                fOffsetY = 2.2f;
                break;
        }
    }

	protected void LateUpdate()
	{
		SetPosition();
	}
}
