/*
 * Shows a level-up effect pinned over a target. Both Spine skeletons play their animation once,
 * the element moves to the target, and a timed Invoke hides it. SetCameraTarget must run first so
 * that SetPosition has cameras and a target.
 */
using Spine.Unity;
using UnityEngine;

public class LevelUpEffect : IVTraceTarget
{
	GameObject levelUpSet;

	[SerializeField]
	SkeletonAnimation levelUpEffectUp;

	[SerializeField]
	SkeletonAnimation levelUpEffectBottom;
	// Start is called before the first frame update
	void Start()
    {
        
    }

	public override void SetCameraTarget(Camera cammain, Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
	{
		base.SetCameraTarget(cammain, camui, trfpr, trftarget, foffsety);
		levelUpSet = trfSelf.gameObject;
	}

	public void ShowLevelUp(float ftime)
	{
		levelUpEffectUp.AnimationState.SetAnimation(0, "animation", false);
		levelUpEffectBottom.AnimationState.SetAnimation(0, "animation", false);
		// Cancelling the pending hide lets a repeat call restart the timer, so the effect stays up
		// for ftime seconds after the latest call.
		CancelInvoke("HideObject");
		SetPosition();
		gameObject.SetActive(true);

		Invoke("HideObject", ftime);
	}

	public void ShowLevelUp(Transform trftarget, float foffsety, float ftime)
	{
		levelUpEffectUp.AnimationState.SetAnimation(0, "animation", false);
		levelUpEffectBottom.AnimationState.SetAnimation(0, "animation", false);
		trfTarget = trftarget;
		fOffsetY = foffsety;
		CancelInvoke("HideObject");
		SetPosition();
		gameObject.SetActive(true);
		

		Invoke("HideObject", ftime);
	}

	public void HideObject()
	{
		CancelInvoke("HideObject");
		gameObject.SetActive(false);
	}
}
