/*
 * Loads the game's data tables from JSON files under Resources/Data and caches them for the life
 * of the program. LoadRows keeps each table's row array and LoadTable keeps a dictionary keyed by
 * a caller-chosen int. The Get methods look rows up through those caches, returning null or a
 * plain default when an id is missing. Const is read once and kept.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using IVDataFormat;

public static partial class DataHandler
{
    static dConst constData;
    public static dConst Const
    {
        get
        {
            // Filled on first use. When the Const table has no rows, LoadRow gives a new dConst
            // with default values.
            if (constData == null)
                constData = LoadRow<dConst>("Const");
            return constData;
        }
    }
    /// <summary>
    /// Not stored separately, but LoadRows caches the rows, so each read returns the same first
    /// row.
    /// </summary>
    public static dPvpSys pvpSys { get { return LoadRow<dPvpSys>("PvpSys"); } }

    static readonly Dictionary<string, object> dicTables = new Dictionary<string, object>();

    /// <summary>
    /// The rows of one data file, a JSON array; a table with no file is empty.
    /// </summary>
    public static T[] LoadRows<T>(string table)
    {
        // The cache is keyed by table name only, so a given name must always be loaded with the
        // same T or the cast below fails. A missing file is cached as an empty array and is not
        // read again.
        if (!dicTables.TryGetValue(table, out object rows))
        {
            TextAsset text = Resources.Load<TextAsset>("Data/" + table);
            rows = text == null ? new T[0] : JsonConvert.DeserializeObject<T[]>(text.text);
            dicTables[table] = rows;
        }
        return (T[])rows;
    }

    static T LoadRow<T>(string table) where T : new()
    {
        T[] rows = LoadRows<T>(table);
        // An empty table gives a new default T rather than null.
        return rows.Length > 0 ? rows[0] : new T();
    }

    static Dictionary<int, T> LoadTable<T>(string table, Func<T, int> key)
    {
        // The "#dic" suffix keeps the keyed dictionary apart from the row array cached under the
        // bare name. Callers must use the same key function every time for a given table name.
        string name = table + "#dic";
        if (!dicTables.TryGetValue(name, out object dic))
        {
            var d = new Dictionary<int, T>();
            foreach (T row in LoadRows<T>(table))
                d[key(row)] = row;
            dicTables[name] = dic = d;
        }
        return (Dictionary<int, T>)dic;
    }

    static T Find<T>(Dictionary<int, T> table, int id) where T : class
    {
        return table.TryGetValue(id, out T row) ? row : null;
    }

    public static Color GetColor(int id)
    {
        dColor c = Find(LoadTable<dColor>("Color", r => r.id), id);
        // The table stores 0-255 channels, scaled here to 0-1; for example 255, 128, 0 gives about
        // (1, 0.502, 0). A missing id gives white.
        return c == null ? Color.white : new Color(c.rgb[0] / 255f, c.rgb[1] / 255f, c.rgb[2] / 255f);
    }

    public static dArea GetArea(int stage) { return Find(LoadTable<dArea>("Area", r => r.id), stage / 100); }
    public static dBg GetBg(int id) { return Find(LoadTable<dBg>("Bg", r => r.id), id); }
    /// <summary>
    /// These two read fields straight off the lookup, so the monster id must be in the table.
    /// </summary>
    public static float GetMonsterSpeed(int id) { return Find(LoadTable<dMonster>("Monster", r => r.id), id).speed; }
    public static int GetMonsterGroup(int id) { return Find(LoadTable<dMonster>("Monster", r => r.id), id).group; }

    public static dDungeonTypeInfo GetDungeonTypeInfo(DungeonMgr.DungeonKind kind)
    {
        return Find(LoadTable<dDungeonTypeInfo>("Dungeon", r => r.kind), (int)kind);
    }

    public static dSkillActive GetSkillActive(int id) { return Find(dicSkillActive, id); }
    public static float GetSkillCool(int id) { return dicSkillActive[id].cool; }

    public static int GetSkillRarity(int type, int id)
    {
        // Spell types always go to the SpellRarity table, and so do ids that are not active
        // skills. An id found in neither gives 0.
        if (dicSkillActive.TryGetValue(id, out dSkillActive sk) && type != (int)eItemType.Spell)
            return sk.rarity;
        dRarity r = Find(LoadTable<dRarity>("SpellRarity", x => x.id), id);
        return r == null ? 0 : r.rarity;
    }
    public static int GetPetRarity(int id)
    {
        dRarity r = Find(LoadTable<dRarity>("PetRarity", x => x.id), id);
        return r == null ? 0 : r.rarity;
    }
    /// <summary>
    /// The type and id are combined as type * 100000 + id, so ids must stay below 100000 for the
    /// keys to stay apart.
    /// </summary>
    public static dGear GetGearEquip(int type, int id) { return Find(LoadTable<dGear>("Gear", r => r.type * 100000 + r.id), type * 100000 + id); }
    public static dBox GetBox(int id) { return Find(LoadTable<dBox>("Box", r => r.id), id); }
    public static dPvpRew GetPvpReward(int id) { return Find(LoadTable<dPvpRew>("PvpReward", r => r.id), id); }

    public static dMission GetQuestMission(int id) { return Find(LoadTable<dMission>("Mission", r => r.id), id); }
    public static dMission[] GetAllQuestMission() { return LoadRows<dMission>("Mission"); }

    public static Dictionary<int, dEvent> GetEvents() { return LoadTable<dEvent>("Event", r => r.id); }
    public static dEvent GetEvent(int id) { return Find(GetEvents(), id); }
    public static dSysAttend[] GetSysAttend() { return LoadRows<dSysAttend>("SysAttend"); }

    public static dExtraAbility GetExtraAbility(int id) { return Find(LoadTable<dExtraAbility>("ExtraAbility", r => r.id), id); }
    public static Dictionary<int, Dictionary<eEffectType, List<int>>> GetExtraAbilityIds()
    {
        // Abilities are grouped first by group and then by effect type. Each list holds ability
        // ids in the table's row order.
        var groups = new Dictionary<int, Dictionary<eEffectType, List<int>>>();
        foreach (dExtraAbility ab in LoadRows<dExtraAbility>("ExtraAbility"))
        {
            if (!groups.TryGetValue(ab.group, out var byType))
                groups[ab.group] = byType = new Dictionary<eEffectType, List<int>>();
            if (!byType.TryGetValue(ab.abilityType, out List<int> ids))
                byType[ab.abilityType] = ids = new List<int>();
            ids.Add(ab.id);
        }
        return groups;
    }
    public static dAwakenEffect GetAwakenEffect(int id) { return Find(LoadTable<dAwakenEffect>("AwakenEffect", r => r.id), id); }
}
