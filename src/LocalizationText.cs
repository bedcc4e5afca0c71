/*
 * Looks up display text by key in a JSON string table loaded from Resources on first use. Each row
 * holds one column per language, and the column read is chosen by the current language.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A key with no row gives the key itself, so a missing entry shows on screen instead of failing.
/// </summary>
public static class LocalizationText
{
    const string PATH_Table = "Localization/StringTable";

    class Row
    {
        public string key;
        public string KO;
        public string EN;
        public string JA;
    }

    static string strLang = "EN";
    static Dictionary<string, Row> dicText;

    public static void SetLanguage(string lang)
    {
        // Any other code, null included, falls back to EN, so strLang only ever holds one of the
        // three column names.
        switch (lang)
        {
            case "KO":
            case "JA":
                strLang = lang;
                break;
            default:
                strLang = "EN";
                break;
        }
    }

    public static string GetLanguage()
    {
        return strLang;
    }

    public static string GetText(string key)
    {
        if (string.IsNullOrEmpty(key))
            return key;

        // After the first call dicText is never null, even when the asset is missing, so the
        // warning is logged once and every key then comes back unchanged.
        if (dicText == null)
            LoadTable();

        Row row;
        if (!dicText.TryGetValue(key, out row))
            return key;

        string text;
        switch (strLang)
        {
            case "KO":
                text = row.KO;
                break;
            case "JA":
                text = row.JA;
                break;
            default:
                text = row.EN;
                break;
        }

        // An empty cell counts as missing, so an untranslated JA entry shows its key rather than
        // blank text.
        return string.IsNullOrEmpty(text) ? key : text;
    }

    static void LoadTable()
    {
        dicText = new Dictionary<string, Row>();

        TextAsset asset = Resources.Load<TextAsset>(PATH_Table);
        if (asset == null)
        {
            Debug.LogWarning("String table not found: " + PATH_Table);
            return;
        }

        List<Row> rows = JsonConvert.DeserializeObject<List<Row>>(asset.text);
        foreach (Row row in rows)
        {
            // Assigning through the indexer means a duplicate key keeps the later row instead of
            // throwing.
            dicText[row.key] = row;
        }
    }
}
