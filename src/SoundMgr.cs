using UnityEngine;

/// <summary>
/// Music and effect sounds. One manager lives for the whole run; it is made on first use and keeps
/// the music index, so a pause and resume carries on with the same track.
/// </summary>
public class SoundMgr : Singleton<SoundMgr>
{
    /// <summary>
    /// Effect sounds are on while the effect volume is above zero; battle code checks this before
    /// playing its own sources.
    /// </summary>
    public static bool EfcOn { get { return Instance.fEfcVol > 0f; } }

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

    void Awake()
    {
        asBgm.loop = true;
        // A new manager starts with the player's saved sound settings.
        SettingMgr.SLoadSettingSound();
    }

    public static void SSetSound(bool bbgm, float fbgmvol, float fefcvol)
    {
        Instance.SetSound(bbgm, fbgmvol, fefcvol);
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
        Instance.SetSound(false, 0f, 0f);
    }

    /// <summary>
    /// Asking for the track already playing leaves it running from where it is.
    /// </summary>
    public static void SPlayBgm(int ibgm)
    {
        Instance.PlayBgm(ibgm);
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
        Instance.asBgm.Pause();
    }

    public static void SResumeBgm()
    {
        if (Instance.iBgm >= 0)
            Instance.asBgm.UnPause();
    }

    public static void PrintBgmLog()
    {
        SoundMgr mgr = Instance;
        Debug.Log(FormatString.StringFormat("BGM {0} playing:{1} on:{2} volume:{3}", mgr.iBgm, mgr.asBgm.isPlaying, mgr.bBgmOn, mgr.fBgmVol));
    }

    public static void PlaySfx(SoundName a, SoundName b = SoundName.none, SoundName c = SoundName.none)
    {
        SoundMgr mgr = Instance;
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
