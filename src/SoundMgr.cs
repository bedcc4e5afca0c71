using UnityEngine;

/// <summary>
/// Music and effect sounds. One manager lives for the whole run; it is made on first use and keeps
/// the music index, so a pause and resume carries on with the same track.
/// </summary>
public class SoundMgr : MonoBehaviour
{
    private static SoundMgr curMgr;

    /// <summary>
    /// Effect sounds are on while the effect volume is above zero; battle code checks this before
    /// playing its own sources.
    /// </summary>
    public static bool EfcOn { get { return Mgr.fEfcVol > 0f; } }

    [SerializeField] AudioSource asBgm;
    [SerializeField] AudioSource[] asSfxs;
    [SerializeField] AudioClip[] clipBgms;
    [SerializeField] AudioClip[] clipSfxs;

    int iBgm = -1;
    bool bBgmOn = true;
    float fBgmVol = 1f;
    float fEfcVol = 1f;
    /// <summary>
    /// Effects take the sources in turn, so up to asSfxs.Length effects can sound together.
    /// </summary>
    int iNextSfx = 0;

    static SoundMgr Mgr
    {
        get
        {
            if (curMgr == null)
            {
                GameObject obj = new GameObject("SoundMgr");
                DontDestroyOnLoad(obj);
                obj.AddComponent<SoundMgr>();
            }
            return curMgr;
        }
    }

    void Awake()
    {
        curMgr = this;
        asBgm.loop = true;
        // A new manager starts with the player's saved sound settings.
        SettingMgr.SLoadSettingSound();
    }

    /// <summary>
    /// Sets the music switch and the two volumes, as the setting screen saves them.
    /// </summary>
    public static void SSetSound(bool bbgm, float fbgmvol, float fefcvol)
    {
        Mgr.SetSound(bbgm, fbgmvol, fefcvol);
    }

    void SetSound(bool bbgm, float fbgmvol, float fefcvol)
    {
        bBgmOn = bbgm;
        fBgmVol = Mathf.Clamp01(fbgmvol);
        fEfcVol = Mathf.Clamp01(fefcvol);

        asBgm.volume = fBgmVol;
        asBgm.mute = !bBgmOn;
        for (int i = 0; i < asSfxs.Length; i++)
            asSfxs[i].volume = fEfcVol;
    }

    /// <summary>
    /// Silences music and effects (sleep mode); SettingMgr.SLoadSettingSound brings the saved
    /// settings back.
    /// </summary>
    public static void SMute()
    {
        Mgr.SetSound(false, 0f, 0f);
    }

    /// <summary>
    /// Asking for the track already playing leaves it running from where it is.
    /// </summary>
    public static void SPlayBgm(int ibgm)
    {
        Mgr.PlayBgm(ibgm);
    }

    void PlayBgm(int ibgm)
    {
        if (ibgm == iBgm && asBgm.isPlaying)
            return;

        if (ibgm < 0 || ibgm >= clipBgms.Length)
        {
            iBgm = -1;
            asBgm.Stop();
            return;
        }

        iBgm = ibgm;
        asBgm.clip = clipBgms[ibgm];
        asBgm.Play();
    }

    public static void SPauseBgm()
    {
        Mgr.asBgm.Pause();
    }

    public static void SResumeBgm()
    {
        if (Mgr.iBgm >= 0)
            curMgr.asBgm.UnPause();
    }

    public static void PrintBgmLog()
    {
        SoundMgr mgr = Mgr;
        Debug.Log(FormatString.StringFormat("BGM {0} playing:{1} on:{2} volume:{3}", mgr.iBgm, mgr.asBgm.isPlaying, mgr.bBgmOn, mgr.fBgmVol));
    }

    /// <summary>
    /// Plays up to three effects at once; none in any slot is skipped. Nothing sounds while
    /// effects are off.
    /// </summary>
    public static void PlaySfx(SoundName a, SoundName b = SoundName.none, SoundName c = SoundName.none)
    {
        SoundMgr mgr = Mgr;
        mgr.PlayOne(a);
        mgr.PlayOne(b);
        mgr.PlayOne(c);
    }

    void PlayOne(SoundName name)
    {
        if (name == SoundName.none || fEfcVol <= 0f)
            return;

        int idx = (int)name;
        if (idx >= clipSfxs.Length)
            return;

        AudioSource source = asSfxs[iNextSfx];
        iNextSfx = (iNextSfx + 1) % asSfxs.Length;
        source.clip = clipSfxs[idx];
        source.volume = fEfcVol;
        source.Play();
    }
}
