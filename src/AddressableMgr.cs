using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Spine;

/// <summary>
/// Loads the game's art. Costume assets (weapon skins, cloth textures) come from Addressables
/// through a queue, are shared by id with a use count, and are freed at the next unload once
/// nobody uses them. Icons come from Resources and are kept once loaded. One manager lives for the
/// whole run, made on first use.
/// </summary>
public class AddressableMgr : Singleton<AddressableMgr>
{
    /// <summary>
    /// Releases counted by SAddUnload before they are unloaded together.
    /// </summary>
    const int I_AddUnloadMax = 5;

    /// <summary>
    /// One costume asset, shared by everyone who loaded its key. Callbacks asked for before the
    /// load starts wait here and are handed to the load when it starts.
    /// </summary>
    abstract class CosLoad
    {
        public string strKey;
        public int iRef;
        public bool bStarted;
        public abstract void Begin(Action actionloaded);
        public abstract bool IsDone();
        public abstract void Free();
        public abstract string ResultName();
    }

    sealed class CosLoad<T> : CosLoad
    {
        AsyncOperationHandle<T> handle;
        readonly List<Action<T>> listWait = new List<Action<T>>();

        /// <summary>
        /// A callback always comes on a later frame, also when the asset is already loaded.
        /// </summary>
        public void AddWait(Action<T> actioncomp)
        {
            if (actioncomp == null)
                return;
            if (bStarted)
                handle.Completed += h => actioncomp(h.Result);
            else
                listWait.Add(actioncomp);
        }

        public override void Begin(Action actionloaded)
        {
            bStarted = true;
            handle = Addressables.LoadAssetAsync<T>(strKey);
            handle.Completed += h => actionloaded();
            foreach (Action<T> actioncomp in listWait)
                handle.Completed += h => actioncomp(h.Result);
            listWait.Clear();
        }

        public override bool IsDone()
        {
            return bStarted && handle.IsDone;
        }

        public override void Free()
        {
            if (handle.IsValid())
                Addressables.Release(handle);
        }

        public override string ResultName()
        {
            if (!handle.IsValid() || !handle.IsDone || handle.Result == null)
                return "null";
            return handle.Result.ToString();
        }
    }

    readonly Dictionary<string, CosLoad> dicCosLoads = new Dictionary<string, CosLoad>();
    readonly LinkedList<CosLoad> listQueue = new LinkedList<CosLoad>();
    /// <summary>
    /// Loads nobody uses any more; they are freed at the next unload, unless loaded again first.
    /// </summary>
    readonly List<CosLoad> listUnused = new List<CosLoad>();
    readonly Dictionary<string, Sprite> dicIcons = new Dictionary<string, Sprite>();

    int iMaxLoading = 1;
    int iLoading = 0;
    int iAddUnload = 0;

    /// <summary>
    /// imaxloading is how many costume loads run at once.
    /// </summary>
    public static void Init(int imaxloading)
    {
        AddressableMgr mgr = Instance;
        mgr.iMaxLoading = Mathf.Max(1, imaxloading);
        mgr.Pump();
    }

    #region Costumes

    static string WeaponKey(int id) { return FormatString.StringFormat("spine/weapon/weapon{0}", id); }
    static string ClothKey(int id) { return FormatString.StringFormat("spine/cloth/cloth{0}", id); }

    public static void LoadWeaponSpine(int id, Action<Skin> actioncomp)
    {
        Instance.LoadCos(WeaponKey(id), actioncomp, false);
    }

    /// <summary>
    /// One more use of the weapon, without a callback; each use is given back by one
    /// ReleaseWeaponSpine.
    /// </summary>
    public static void LoadWeaponAdd(int id)
    {
        Instance.LoadCos<Skin>(WeaponKey(id), null, false);
    }

    public static void LoadClothSpine(int id, Action<Texture2D> actioncomp)
    {
        Instance.LoadCos(ClothKey(id), actioncomp, false);
    }

    public static void LoadClothAdd(int id)
    {
        Instance.LoadCos<Texture2D>(ClothKey(id), null, false);
    }

    /// <summary>
    /// Like LoadClothSpine, but the load goes to the front of the queue.
    /// </summary>
    public static void LoadClothSpineSoon(int id, Action<Texture2D> actioncomp)
    {
        Instance.LoadCos(ClothKey(id), actioncomp, true);
    }

    public static void ReleaseWeaponSpine(int id)
    {
        Instance.ReleaseCos(WeaponKey(id));
    }

    public static void ReleaseClothSpine(int id)
    {
        Instance.ReleaseCos(ClothKey(id));
    }

    /// <summary>
    /// The cloth load's state as one line, for the costume test popup.
    /// </summary>
    public static string GetCosInfo(int id)
    {
        string key = ClothKey(id);
        CosLoad load;
        if (!Instance.dicCosLoads.TryGetValue(key, out load))
            return FormatString.CombineAllString(key, " not loaded");

        string state = !load.bStarted ? "queued" : load.IsDone() ? "loaded" : "loading";
        return FormatString.StringFormat("{0} use:{1} {2} {3}", key, load.iRef, state, load.ResultName());
    }

    void LoadCos<T>(string key, Action<T> actioncomp, bool bsoon)
    {
        CosLoad found;
        CosLoad<T> load;
        if (dicCosLoads.TryGetValue(key, out found))
        {
            load = (CosLoad<T>)found;
        }
        else
        {
            load = new CosLoad<T> { strKey = key };
            dicCosLoads.Add(key, load);
            listQueue.AddLast(load);
        }

        load.iRef++;
        listUnused.Remove(load);
        load.AddWait(actioncomp);

        if (bsoon && !load.bStarted)
        {
            listQueue.Remove(load);
            listQueue.AddFirst(load);
        }
        Pump();
    }

    /// <summary>
    /// An id with no load (such as -1, no costume) is ignored. A load is never cancelled, so every
    /// callback asked for still comes.
    /// </summary>
    void ReleaseCos(string key)
    {
        CosLoad load;
        if (!dicCosLoads.TryGetValue(key, out load) || load.iRef <= 0)
            return;

        load.iRef--;
        if (load.iRef == 0)
            listUnused.Add(load);
    }

    void Pump()
    {
        while (iLoading < iMaxLoading && listQueue.Count > 0)
        {
            CosLoad load = listQueue.First.Value;
            listQueue.RemoveFirst();
            iLoading++;
            load.Begin(OnOneLoaded);
        }
    }

    void OnOneLoaded()
    {
        iLoading--;
        Pump();
    }

    #endregion

    #region Unload

    /// <summary>
    /// Frees every unused costume asset now (after an area change).
    /// </summary>
    public static void SForceUnload()
    {
        Instance.Unload();
    }

    /// <summary>
    /// Counts one released asset; every I_AddUnloadMax of them the unused assets are freed.
    /// </summary>
    public static void SAddUnload()
    {
        AddressableMgr mgr = Instance;
        mgr.iAddUnload++;
        if (mgr.iAddUnload >= I_AddUnloadMax)
            mgr.Unload();
    }

    /// <summary>
    /// A load still on its way is kept for the next unload, so its callbacks still come.
    /// </summary>
    void Unload()
    {
        iAddUnload = 0;
        foreach (CosLoad load in listUnused.ToList())
        {
            if (!load.IsDone())
                continue;
            load.Free();
            listUnused.Remove(load);
            dicCosLoads.Remove(load.strKey);
        }
    }

    #endregion

    #region Icons

    public static Sprite GetIcon(int itype, int id)
    {
        return Instance.GetSprite(FormatString.StringFormat("icon/item/{0}_{1}", itype, id));
    }

    public static Sprite GetGoodsIcon(int id)
    {
        return Instance.GetSprite(FormatString.StringFormat("icon/goods/{0}", id));
    }

    public static Sprite GetGradeIcon(int igrade)
    {
        return Instance.GetSprite(FormatString.StringFormat("icon/grade/grade{0}", igrade));
    }

    public static Sprite GetGradeLatterIcon(int igrade)
    {
        return Instance.GetSprite(FormatString.StringFormat("icon/grade/latter{0}", igrade));
    }

    public static Sprite GetSkillActiveIconS(int id)
    {
        return Instance.GetSprite(FormatString.StringFormat("icon/skill/active_s{0}", id));
    }

    Sprite GetSprite(string key)
    {
        Sprite spr;
        if (!dicIcons.TryGetValue(key, out spr) || spr == null)
        {
            spr = Resources.Load<Sprite>(key);
            dicIcons[key] = spr;
        }
        return spr;
    }

    #endregion
}
