/*
 * Plays the shared button-press sound effect through SoundMgr from one argument-free public
 * method.
 */
using UnityEngine;

public class GlobalBtnSound : MonoBehaviour
{
    public void SFXBtnPress()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
}
