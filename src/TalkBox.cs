/*
 * Shows a speech bubble pinned over a target for a set time. It uses the IVTraceTarget
 * positioning, so SetCameraTarget must run before ShowTalkBox.
 */
using TMPro;
using UnityEngine;

public class TalkBox : IVTraceTarget
{
	TextMeshProUGUI txtTalk;

	public override void SetCameraTarget(Camera cammain, Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
	{
		base.SetCameraTarget(cammain, camui, trfpr, trftarget, foffsety);
		// The text is looked up on the first child of this element's first child.
		txtTalk = trfSelf.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
	}

	public void ShowTalkBox(string strtext, float ftime)
	{
		// Cancelling first lets a new message reset the hide timer to ftime.
		CancelInvoke("HideObject");
		txtTalk.text = strtext;
		SetPosition();
		gameObject.SetActive(true);
		Invoke("HideObject", ftime);
	}

	public void ShowTalkBox(Transform trftarget, float foffsety, string strtext, float ftime)
	{

		trfTarget = trftarget;
		fOffsetY = foffsety;
		CancelInvoke("HideObject");
		txtTalk.text = strtext;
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
