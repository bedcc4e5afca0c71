/*
 * Follows a target and shows its health briefly, hiding 0.6 seconds after the last update.
 * SetCameraTarget must run first, because it fetches the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpBar : IVTraceTarget
{
    Slider sldHp;

    public override void SetCameraTarget(UnityEngine.Camera cammain, UnityEngine.Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
    {
        base.SetCameraTarget(cammain, camui, trfpr, trftarget, foffsety);
        sldHp = GetComponent<Slider>();
    }

    public void ShowHpBar(float fhp)
    {
        // Values of 0 or less show empty. Values in (0, 0.06] show 0.06, so a living target keeps
        // a visible sliver; for example 0.03 shows as 0.06.
        if(fhp <= 0f)
        {
            sldHp.value = 0f;
        }
        else if(fhp <= 0.06f)
        {
            sldHp.value = 0.06f;
        }
        else
        {
            sldHp.value = fhp;
        }

        if (!gameObject.activeSelf)
        {
            SetPosition();
            gameObject.SetActive(true);
        }
        else
        {
            // When the bar is already shown, the pending hide is cancelled, so the 0.6 second
            // timer restarts from this update.
            CancelInvoke("HideHpBar");
        }

        Invoke("HideHpBar", 0.6f);
    }

    public void HideHpBar()
    {
        CancelInvoke("HideHpBar");
        gameObject.SetActive(false);
    }
}
