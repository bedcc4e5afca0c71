/*
 * Builds managers, popups and UI components from their prefabs with Make on an empty scene and
 * drives them directly. Covered are popup texts and callbacks, toast timing, goods tiles and
 * lists, awakening and extra-option locks and rerolls, PVP reward rows, tab arrows, toggles, chat
 * links, the button sound and the addressable loader. The constructor sets English text and fresh
 * play data with buff stats, so every test starts from the same data. Small helpers read a child's
 * text, active flag or sprite name by path, set a private serialized field by reflection and build
 * an nGoods. Where a prefab would bind a handler, the test adds the listener itself before
 * changing the control.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using IVDataFormat;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Popups, item tiles and the small UI components, opened as the game opens them, on the blank scene.
/// A toggle or button whose handler the prefab binds is bound here the same way.
/// </summary>
public class UiTests : TestBase
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every one. Buff stats are
    /// computed only after the play data they come from is created.
    /// </summary>
    public UiTests()
    {
        LocalizationText.SetLanguage("EN");
        DataHandler.InitPlayData();
        DataHandler.SetBuffStats();
    }

    /// <summary>
    /// A wrong path gives a null Transform, and the GetComponent call then throws, so a renamed
    /// child fails at the lookup rather than in an assert.
    /// </summary>
    static TextMeshProUGUI Txt(Component c, string path) { return c.transform.Find(path).GetComponent<TextMeshProUGUI>(); }
    /// <summary>
    /// Uses activeSelf, the child's own flag, so a child counts as shown even under a hidden
    /// parent.
    /// </summary>
    static bool Shown(Component c, string path) { return c.transform.Find(path).gameObject.activeSelf; }
    /// <summary>
    /// Returns null when the Image has no sprite, which is how a released tile is checked.
    /// </summary>
    static string SpriteName(Component c, string path) { return c.transform.Find(path).GetComponent<Image>().sprite?.name; }

    /// <summary>
    /// What a prefab's inspector holds: a value set on a private serialized field.
    /// </summary>
    static void SetSerialized(object o, string name, object value)
    {
        // Only non-public instance fields are searched. A wrong name gives a null FieldInfo, and
        // SetValue then throws.
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }

    static nGoods Goods(eItemType type, int id, BigInteger count)
    {
        return new nGoods { propertyType = (int)type, propertyId = id, propertyCount = count };
    }

    [Fact]
    public void OneAndTwoButtonPopupsShowTheirTextsRunTheirActionOnceAndClose()
    {
        var ui = Make<GameUIMgr>();
        var pp1 = ui.transform.Find("canvasPopupParent/canvasPopup/Popup1Button").GetComponent<IVPp1Button>();
        var pp2 = ui.transform.Find("canvasPopupParent/canvasPopup/Popup2Button").GetComponent<IVPp2Button>();
        int yes = 0, no = 0;
        // Given only a message and an action, the popup uses the default Notice title and OK
        // button. Yes runs the action once and closes the popup.
        GameUIMgr.SOpenPopup1Button("Saved", () => yes++);
        Assert.Equal(new[] { "Notice", "Saved", "OK" }, new[] { Txt(pp1, "txtTitle").text, Txt(pp1, "txtMsg").text, Txt(pp1, "btnYes/txt").text });
        pp1.BtnYesPressed();
        Assert.False(pp1.IsOpen());
        Assert.Equal(1, yes);

        // A timed popup closes by itself, without its action.
        GameUIMgr.SOpenPopup1Button("Soon", () => yes++, "Title", "Go", true, 2f);
        Assert.Equal("Go", Txt(pp1, "btnYes/txt").text);
        EngineLoop.RunSeconds(1.9f);
        Assert.True(pp1.IsOpen());
        EngineLoop.RunSeconds(0.2f);
        Assert.False(pp1.IsOpen());
        Assert.Equal(1, yes);

        // Closing by group is No, once; another group leaves it open.
        GameUIMgr.SOpenPopup2Button("Sure?", () => yes++, () => no++, igroup: 350);
        Assert.Equal(new[] { "Yes", "No" }, new[] { Txt(pp2, "btnYes/txt").text, Txt(pp2, "btnNo/txt").text });
        GameUIMgr.SClosePopup2Button(1);
        Assert.True(pp2.IsOpen());
        GameUIMgr.SClosePopup2Button(350);
        GameUIMgr.SClosePopup2Button(350);
        Assert.False(pp2.IsOpen());
        Assert.Equal((1, 1), (yes, no));
        // Opened without a group and answered Yes, only the Yes action runs, giving (2, 1).
        GameUIMgr.SOpenPopup2Button("Sure?", () => yes++, () => no++);
        pp2.BtnYesPressed();
        Assert.Equal((2, 1), (yes, no));
    }

    [Fact]
    public void ToastHidesAfterItsTimeAndASecondToastKeepsItsOwnTime()
    {
        var ui = Make<GameUIMgr>();
        // A 1 s toast is still open at 1.1 s, a little past its time, and is gone by 1.4 s.
        GameUIMgr.SOpenToast("first", 1f, 1);
        var toast = ui.transform.Find("canvasPopupParent/canvasPopup/Toast1").GetComponent<IVPpToast>();
        Assert.Equal("first", Txt(toast, "txtMsg").text);
        EngineLoop.RunSeconds(1.1f);
        Assert.True(toast.IsOpen());
        EngineLoop.RunSeconds(0.3f);
        Assert.False(toast.IsOpen());

        // A 3 s toast on the same object keeps full alpha at 2.9 s, so the first toast's timing
        // does not carry over, and it closes by 3.4 s.
        GameUIMgr.SOpenToast("second", 3f, 1);
        EngineLoop.RunSeconds(2.9f);
        Assert.Equal(1f, toast.GetComponent<CanvasGroup>().alpha);
        EngineLoop.RunSeconds(0.5f);
        Assert.False(toast.IsOpen());
    }

    [Fact]
    public void GoodsPopupListsTheGoodsByNameAndCountAndReleasesItsTilesOnYes()
    {
        var ui = Make<GameUIMgr>();
        Transform pp = ui.transform.Find("canvasPopupParent/canvasPopup/PopupGoods");
        int yes = 0;
        // Icons are named type_id, so Cash 11 gives 2_11, and 1500 prints as 1.5K. Two goods fill
        // wrapper0 and wrapper1 and leave wrapper2 hidden. A single row gives a popup height of
        // 200 and a wrapper height of 140, and a null title gives the default title.
        GameUIMgr.SOpenPopupGoods(new[] { Goods(eItemType.Cash, 11, 1500), Goods(eItemType.Chest, 2, 1) }, () => yes++, null);
        Assert.Equal("Rewards received", Txt(pp, "titlebg/txtTitle").text);
        Assert.Equal(new[] { "Diamond", "1.5K", "Treasure Chest", "1" }, new[] { Txt(pp, "wrapper/wrapper0/txtName").text, Txt(pp, "wrapper/wrapper0/txtCount").text, Txt(pp, "wrapper/wrapper1/txtName").text, Txt(pp, "wrapper/wrapper1/txtCount").text });
        Assert.Equal("2_11", SpriteName(pp, "wrapper/wrapper0/icon"));
        Assert.Equal(new[] { true, true, false }, new[] { Shown(pp, "wrapper/wrapper0"), Shown(pp, "wrapper/wrapper1"), Shown(pp, "wrapper/wrapper2") });
        Assert.Equal((200f, 140f), (pp.GetComponent<RectTransform>().sizeDelta.y, pp.Find("wrapper").GetComponent<RectTransform>().sizeDelta.y));

        // Yes closes the popup, runs the action once and clears the tiles, so text and icon go
        // null and a reused tile shows nothing old.
        pp.GetComponent<IVPpGoods>().BtnYesPressed();
        Assert.False(pp.gameObject.activeSelf);
        Assert.Equal(1, yes);
        Assert.Null(Txt(pp, "wrapper/wrapper0/txtName").text);
        Assert.Null(SpriteName(pp, "wrapper/wrapper0/icon"));

        // Every goods row of the data files has its name in each language.
        foreach (var (file, type) in new[] { ("Gear", 0), ("PetRarity", 11), ("SkillActive", 13), ("SpellRarity", 14), ("CosCloth", 18), ("Box", 20) })
            foreach (var row in Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data", file + ".json"))))
                foreach (string lang in new[] { "KO", "EN", "JA" })
                {
                    LocalizationText.SetLanguage(lang);
                    Assert.DoesNotContain("goods", FormatString.GetGoodsName(type == 0 ? (int)row["type"] : type, (int)row["id"]));
                }
        // English is restored because the loop ended on JA.
        LocalizationText.SetLanguage("EN");

        // Twelve goods take two lines.
        GameUIMgr.SOpenPopupGoods(Enumerable.Repeat(Goods(eItemType.Credit, 1, 5), 12).ToArray(), null, "Box");
        Assert.Equal("Box", Txt(pp, "titlebg/txtTitle").text);
        Assert.Equal((340f, 280f), (pp.GetComponent<RectTransform>().sizeDelta.y, pp.Find("wrapper").GetComponent<RectTransform>().sizeDelta.y));
    }

    [Fact]
    public void ItemBuyPopupShowsTheItemAndItsPriceAndRunsTheChosenAction()
    {
        var pp = Make<IVPpItemBuy>();
        pp.Init();
        int yes = 0, no = 0;
        // The price currency is passed as a type and an id, separate from the item. The Yes button
        // shows the price with the currency's icon 2_11, and the item tile shows 3_1000301.
        pp.Open(Goods(eItemType.TicketEnhance, 1000301, 1), (int)eItemType.Cash, 11, 300, () => yes++, () => no++);
        Assert.Equal(new[] { "Use", "Cancel", "300", "Weapon Summon Ticket" }, new[] { Txt(pp, "txtTitle").text, Txt(pp, "btnNo/txt").text, Txt(pp, "btnYes/txt").text, Txt(pp, "txtName").text });
        Assert.Equal(new[] { "2_11", "3_1000301" }, new[] { SpriteName(pp, "btnYes/icon"), SpriteName(pp, "GoodsItem/icon") });
        // No closes the popup and runs only the no action. A reopened popup answered Yes runs only
        // the yes action, so each open is answered once.
        pp.BtnNoPressed();
        Assert.False(pp.IsOpen());
        pp.Open(Goods(eItemType.TicketEnhance, 1000301, 1), (int)eItemType.Cash, 11, 300, () => yes++, () => no++);
        pp.BtnYesPressed();
        Assert.Equal((1, 1), (yes, no));
    }

    [Fact]
    public void RarityCheckGivesTheChosenRaritiesAndLetsYesThroughWithOnlyOne()
    {
        var pp = Make<IVPpRarityCheck>();
        pp.Init();
        // Passing true includes inactive toggles, so indices follow the tgls children even when
        // some are hidden. ToggleCheck is bound to each toggle, as the prefab would do.
        Toggle[] tgls = pp.transform.Find("tgls").GetComponentsInChildren<Toggle>(true);
        foreach (Toggle t in tgls)
            t.onValueChanged.AddListener(_ => pp.ToggleCheck());
        var btnYes = pp.transform.Find("btnYes").GetComponent<ButtonIV>();
        btnYes.onClick.AddListener(pp.BtnYesPressed);
        int yes = 0, no = 0, changes = 0;
        // r & (r - 1) clears the lowest set flag, so it is zero only when exactly one rarity is
        // chosen. Rare|Epic leaves Rare, so Yes stays off; Epic alone leaves 0, so Yes is allowed.
        Action onToggle = () =>
        {
            changes++;
            fRangeRarity r = pp.GetPopupRarityCheck();
            pp.SetBtnYes(r != 0 && (r & (r - 1)) == 0);
        };
        // Open sets the toggles from the flags without calling onToggle: Rare and Myth turn on
        // indices 1 and 6, and changes stays at 0.
        pp.Open(Goods(eItemType.Chest, 2, 1), fRangeRarity.Rare | fRangeRarity.Myth, onToggle, () => yes++, () => no++);
        Assert.Equal(fRangeRarity.Rare | fRangeRarity.Myth, pp.GetPopupRarityCheck());
        Assert.Equal(new[] { false, true, false, false, false, false, true }, tgls.Take(7).Select(t => t.isOn));
        Assert.Equal(0, changes);

        // Every isOn change after opening reaches onToggle, three in all. Myth off and Epic on
        // give Rare|Epic, two flags, so Yes does nothing; Rare off leaves Epic alone, and Yes
        // closes the popup.
        tgls[6].isOn = false;
        tgls[2].isOn = true;
        Assert.Equal(fRangeRarity.Rare | fRangeRarity.Epic, pp.GetPopupRarityCheck());
        btnYes.Press();
        Assert.True(pp.IsOpen());
        tgls[1].isOn = false;
        btnYes.Press();
        Assert.False(pp.IsOpen());
        Assert.Equal((1, 0, 3), (yes, no, changes));

        // Reopened with Epic only, No runs the no action and nothing else.
        pp.Open(Goods(eItemType.Chest, 2, 1), fRangeRarity.Epic, onToggle, () => yes++, () => no++);
        pp.BtnNoPressed();
        Assert.Equal((1, 1), (yes, no));
    }

    [Fact]
    public void HelpPopupShowsItsTextAndCloses()
    {
        var pp = Make<IVPpHelp>();
        pp.Init();
        // The message goes into the text under the Sv scroll view, and the title is the fixed Help
        // text.
        pp.Open("Tap to attack.");
        Assert.Equal(("Help", "Tap to attack."), (Txt(pp, "txtTitle").text, Txt(pp, "Sv/txtMsg").text));
        pp.Close();
        Assert.False(pp.IsOpen());
    }

    [Fact]
    public void ItemTilePaintsEachKindOfGoodsAndAReusedTileShowsOnlyTheNewOne()
    {
        var tile = Make<GoodsItemSimple>();
        Image bg = tile.GetComponent<Image>();
        Image rarity = tile.transform.Find("rarity").GetComponent<Image>();
        Image[] stars = tile.transform.Find("stars").GetComponentsInChildren<Image>();
        // The prefab's own frame and badge.
        Sprite frame = Resources.Load<Sprite>("prefab/frame");
        Sprite badge = Resources.Load<Sprite>("prefab/badge");
        // The prefab's frame and badge are set first. SetGoods keeps them for goods without their
        // own art, and for every kind it must switch off the icon, badge, letter and stars that do
        // not apply, so nothing from the previous goods is left on a reused tile.
        bg.sprite = frame;
        rarity.sprite = badge;

        // Paints one goods item with count 1 and checks each part, with null meaning hidden: icon,
        // background sprite and color, rarity badge, rarity letter and the number of lit stars.
        void Paint(eItemType type, int id, string icon, string bgsprite, Color bgcolor, string badgesprite, string letter, int lit)
        {
            tile.SetGoods((int)type, id, 1);
            Assert.Equal(icon, tile.transform.Find("icon").GetComponent<Image>().enabled ? SpriteName(tile, "icon") : null);
            Assert.Equal((bgsprite, bgcolor), (bg.sprite.name, bg.color));
            Assert.Equal(badgesprite, rarity.enabled ? rarity.sprite.name : null);
            Assert.Equal(letter, Txt(tile, "txtRarity").enabled ? Txt(tile, "txtRarity").text : null);
            Assert.Equal(lit, stars.Count(s => s.enabled));
        }

        // Weapon 2 uses grade and letter sprites with two stars. Pet 2 then brings back the prefab
        // frame and badge, tinted for rarity index 4, with no stars and no letter image left over
        // from the weapon.
        Paint(eItemType.Weapon, 2, "4_2", "grade3", Color.white, "latter3", "B", 2);
        Paint(eItemType.Pet, 2, "11_2", "frame", Global.CLR_RarityBack[4], "badge", "A", 0);
        Assert.Equal(Global.CLR_RarityFront[4], rarity.color);
        Assert.Null(SpriteName(tile, "imgRarityLatter"));
        // Credit takes a grade background with no badge or letter. Spell and Chest go back to the
        // frame with rarity colors, the Chest with three stars, and the costume uses its own back
        // color. PetExpNormal has no icon and gets its color from DataHandler.GetColor(2).
        Paint(eItemType.Credit, 1, "1_1", "grade9", Global.CLR_RarityBack[0], null, null, 0);
        Paint(eItemType.Spell, 1, "14_1", "frame", Global.CLR_RarityBack[3], "badge", "B", 0);
        Paint(eItemType.Chest, 2, "20_2", "frame", Global.CLR_RarityBack[5], "badge", "S", 3);
        Paint(eItemType.CostumeSkin, 3, "18_3", "frame", Global.CLR_BackCos, null, null, 0);
        Paint(eItemType.PetExpNormal, 2, null, "frame", DataHandler.GetColor(2), null, null, 0);
    }

    [Fact]
    public void GoodsInfoOpensWithEachCurrencyAndClosesWithTheBackButton()
    {
        var info = Make<GoodsInfo>();
        Canvas canvas = info.transform.Find("canvasUiParent/canvasUi").GetComponent<Canvas>();
        // SCloseMenu reports whether it closed anything: false while shut, true once after
        // opening, then false again.
        Assert.False(GoodsInfo.SCloseMenu());
        info.OpenGoodsInfo();
        Assert.True(canvas.enabled);
        // Rows are reached by child index under the scroll content. Row 1 is the diamond, with
        // icon and three texts at children 2 to 5, and row 22's fifth child holds the currency99
        // text.
        Transform rows = canvas.transform.Find("Scroll").GetChild(0).GetChild(0);
        Transform diamond = rows.GetChild(1);
        Assert.Equal("11", diamond.GetChild(2).GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { "Diamond", "Used for summons and the shop", "From missions, events and the shop" }, new[] { 3, 4, 5 }.Select(i => diamond.GetChild(i).GetComponent<TextMeshProUGUI>().text));
        Assert.Equal(LocalizationText.GetText("currency99_content"), rows.GetChild(22).GetChild(5).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Goods info", Txt(canvas, "title").text);

        Assert.True(GoodsInfo.SCloseMenu());
        Assert.False(canvas.enabled);
        Assert.False(GoodsInfo.SCloseMenu());
        info.OpenGoodsInfo();
        Assert.True(canvas.enabled);
    }

    /// <summary>
    /// The enhance screen on its awakening tab, with the lines open and their abilities as given,
    /// and enhance stones to pay rerolls.
    /// </summary>
    static EnhanceMgr OpenAwaken(int iawaken, params int[] extras)
    {
        // -1 in extras marks an empty line. The ids are copied into line set 0, and 1000 of goods
        // 12 are added to pay rerolls before OpenEnhance(2) opens the awakening tab.
        DataHandler.AwakenSlot.awaken = iawaken;
        extras.CopyTo(DataHandler.AwakenSlot.extras[0], 0);
        DataHandler.AddGoods(new[] { Goods(eItemType.TicketEnhance, 12, 1000) }, DataHandler.Goods, false);
        var mgr = Make<EnhanceMgr>();
        mgr.OpenEnhance(2);
        return mgr;
    }

    [Fact]
    public void AwakenSlotShowsItsAbilityAndItsLockKeepsItThroughRerollsButNotDuringAutoReroll()
    {
        // Awaken 2 opens two lines. Ability 3 shows its text in rarity color 3, the -1 line shows
        // Empty with no lock, and the third line stays closed under its awaken-3 condition.
        EnhanceMgr mgr = OpenAwaken(2, 3, -1);
        AwakenItem first = mgr.transform.Find("canvasUiParent/canvasUi/Awaken/AwakenItem0").GetComponent<AwakenItem>();
        AwakenItem second = mgr.transform.Find("canvasUiParent/canvasUi/Awaken/AwakenItem1").GetComponent<AwakenItem>();
        AwakenItem third = mgr.transform.Find("canvasUiParent/canvasUi/Awaken/AwakenItem2").GetComponent<AwakenItem>();
        Assert.True(Shown(first, "AwakenUnlock"));
        Assert.Equal(("Critical Damage +10%", Global.CLR_RarityBack[3]), (Txt(first, "AwakenUnlock/txtEffect").text, Txt(first, "AwakenUnlock/txtEffect").color));
        Assert.Equal(("Empty", false), (Txt(second, "AwakenUnlock/txtEffect").text, Shown(second, "AwakenUnlock/btnLock")));
        Assert.False(Shown(third, "AwakenUnlock"));
        Assert.Equal("Opens at awaken 3", Txt(third, "AwakenLock/txtUnlockCondition").text);

        Assert.False(first.GetIsAbilityLock());
        Toggle tglLock = first.transform.Find("AwakenUnlock/btnLock").GetComponent<Toggle>();
        // awakenUnlock holds the opposite of the lock: locking writes false to the saved slot
        // straight away.
        tglLock.onValueChanged.AddListener(_ => first.AwakenLockButton());
        tglLock.isOn = true;
        Assert.False(ES3.Load<nAwakenSlot>("awakenSlot", Global.ES3_CharAwaken, null).awakenUnlock[0][0]);

        // After a restart the screen sets the line up locked, as saved.
        DataHandler.SaveData();
        // Make builds new objects after the reset, so the lock listener has to be bound again
        // before the toggle is used.
        EngineLoop.Reset();
        DataHandler.InitPlayData();
        DataHandler.LoadData();
        mgr = Make<EnhanceMgr>();
        mgr.OpenEnhance(2);
        first = mgr.transform.Find("canvasUiParent/canvasUi/Awaken/AwakenItem0").GetComponent<AwakenItem>();
        second = mgr.transform.Find("canvasUiParent/canvasUi/Awaken/AwakenItem1").GetComponent<AwakenItem>();
        tglLock = first.transform.Find("AwakenUnlock/btnLock").GetComponent<Toggle>();
        tglLock.onValueChanged.AddListener(_ => first.AwakenLockButton());
        Assert.True(tglLock.isOn);
        // One locked line costs 2 stones a reroll; the empty line it fills is not locked.
        mgr.BtnReroll();
        mgr.BtnReroll();
        // Two rerolls at 2 stones each take 1000 down to 996, and the locked line keeps ability 3.
        // The filled empty line now has a lock button.
        Assert.Equal(3, DataHandler.AwakenSlot.extras[0][0]);
        Assert.Equal(996, DataHandler.GetGoods(12));
        dExtraAbility got = DataHandler.GetExtraAbility(DataHandler.AwakenSlot.extras[0][1]);
        Assert.Equal(FormatString.TextEffectTitleValue(got.abilityType, got.abilityValue), Txt(second, "AwakenUnlock/txtEffect").text);
        Assert.True(Shown(second, "AwakenUnlock/btnLock"));

        // While auto reroll runs, turning the lock off is refused and the toggle goes back on, and
        // two seconds of rerolls leave ability 3 in place. Once auto reroll is stopped, the same
        // change unlocks the line: the save holds true and the lock reads off.
        mgr.BtnAutoReroll();
        tglLock.isOn = false;
        Assert.True(tglLock.isOn);
        EngineLoop.RunSeconds(2f);
        Assert.Equal(3, DataHandler.AwakenSlot.extras[0][0]);
        mgr.BtnAutoReroll();
        tglLock.isOn = false;
        Assert.True(ES3.Load<nAwakenSlot>("awakenSlot", Global.ES3_CharAwaken, null).awakenUnlock[0][0]);
        Assert.False(first.GetIsAbilityLock());
    }

    [Fact]
    public void AutoRerollStopsAtTheRarityItsCheckboxSets()
    {
        EnhanceMgr mgr = OpenAwaken(1, 1);
        // The row is made under the manager with its private rarity set to Mystic before Init and
        // Localize. Unchecked it reads Mythic in white; checked it turns yellow.
        var row = Make<RareityAutoReroll>("Mystic", mgr.transform);
        SetSerialized(row, "rareity", eRarity.Mystic);
        row.Init();
        row.Localize();
        Assert.Equal(("Mythic", new Color(1, 1, 1)), (Txt(row, "txtAbility").text, Txt(row, "txtAbility").color));
        Toggle box = row.transform.Find("CheckBox").GetComponent<Toggle>();
        box.onValueChanged.AddListener(_ => row.CheckBoxClick());
        box.isOn = true;
        Assert.Equal(Global.CLR_TextYellow, Txt(row, "txtAbility").color);

        mgr.BtnAutoReroll();
        Assert.True(EngineLoop.RunUntil(() => !EnhanceMgr.GetAutoReroll(), 200f));
        Assert.Equal((int)eRarity.Mystic, DataHandler.GetExtraAbility(DataHandler.AwakenSlot.extras[0][0]).rarity);
    }

    [Fact]
    public void RerollWithoutStonesChangesNothingAndEndsTheAutoReroll()
    {
        // GameUIMgr is made first so the toast has a place to open. With all 1000 stones spent,
        // auto reroll ends at once, ability 1 stays and the not-enough toast shows.
        var ui = Make<GameUIMgr>();
        EnhanceMgr mgr = OpenAwaken(1, 1);
        DataHandler.UseGoods(12, 1000);
        mgr.BtnAutoReroll();
        Assert.False(EnhanceMgr.GetAutoReroll());
        Assert.Equal(1, DataHandler.AwakenSlot.extras[0][0]);
        Assert.Equal("Not enough goods.", Txt(ui, "canvasPopupParent/canvasPopup/Toast1/txtMsg").text);
    }

    [Fact]
    public void ExtraOptionSlotShowsItsEffectAndItsLockRepricesItsManager()
    {
        // Guardian 1 holds one line; the next opens at guardian awaken 2.
        DataHandler.GetPlayGuardians()[1] = new nPlayGuardian { id = 1, lv = 1, extras = new[] { 3 } };
        // Guardian 1 holds one line, so slot 0 opens with ability 3 and slot 1 stays closed with
        // its awaken condition.
        var guardian = Make<GuardianMgr>();
        guardian.OpenGuardian(1);
        EfcAddItem item = guardian.transform.Find("efcAddItems0Parent/efcAddItems0").GetComponent<EfcAddItem>();
        EfcAddItem next = guardian.transform.Find("efcAddItems1Parent/efcAddItems1").GetComponent<EfcAddItem>();
        Assert.Equal((true, false, false, true), (Shown(item, "open"), Shown(item, "close"), Shown(next, "open"), Shown(next, "close")));
        Assert.Equal(("Critical Damage +10%", Global.CLR_RarityBack[3]), (Txt(item, "open/txtAbility").text, Txt(item, "open/txtAbility").color));
        Assert.Equal("Opens at guardian awaken 2", next.transform.Find("close").GetChild(0).GetComponent<TextMeshProUGUI>().text);

        TextMeshProUGUI cost = Txt(guardian, "canvasUiParent/canvasUi/txtEfcAddCost");
        // The cost doubles when a line is locked, from 200 to 400, and a locked line cannot be
        // changed.
        Assert.Equal("200", cost.text);
        Toggle tgl = item.GetComponent<Toggle>();
        tgl.onValueChanged.AddListener(item.ToggleLock);
        tgl.isOn = true;
        Assert.Equal((true, false), (Shown(item, "open/imgLock"), Shown(item, "open/imgUnlock")));
        Assert.Equal("400", cost.text);
        Assert.False(item.IsChangable());

        // A bag slot (type 200 in its prefab) reprices the bag.
        var bag = Make<BagMgr>();
        bag.OpenBag(0);
        EfcAddItem bagItem = bag.transform.Find("efcAddItems0Parent/efcAddItems0").GetComponent<EfcAddItem>();
        Assert.Equal("Empty", Txt(bagItem, "open/txtAbility").text);
        // The private iType is set by hand. Locking the bag's line leaves the guardian's price at
        // 400 and the bag's at 200, so each slot reprices only its own manager.
        SetSerialized(bagItem, "iType", 200);
        bagItem.GetComponent<Toggle>().onValueChanged.AddListener(bagItem.ToggleLock);
        bagItem.GetComponent<Toggle>().isOn = true;
        Assert.Equal(("200", "400"), (Txt(bag, "canvasUiParent/canvasUi/txtEfcAddCost").text, cost.text));

        // Emptied, then filled again, the slot shows unlocked.
        DataHandler.GetPlayGuardian(1).extras = new[] { -1 };
        guardian.OpenGuardian(1);
        DataHandler.GetPlayGuardian(1).extras = new[] { 3 };
        guardian.OpenGuardian(1);
        Assert.Equal((false, true, false), (Shown(item, "open/imgLock"), Shown(item, "open/imgUnlock"), tgl.isOn));
    }

    [Fact]
    public void PvpRewardRowShowsItsStateAndItsButtonClaimsIt()
    {
        Make<GameUIMgr>();
        var pvp = Make<PvpMgr>();
        // One Step lets PvpMgr start. Five results then meet the 5-try reward but not the 10-try
        // one.
        EngineLoop.Step();
        for (int i = 0; i < 5; i++)
            PvpMgr.SResultPvp(1, 50, 0, 10, 10);
        pvp.OpenPvp();
        PvpRewItem first = pvp.transform.Find("canvasUiParent/canvasUi/Rewards/PvpRewItem0").GetComponent<PvpRewItem>();
        PvpRewItem second = pvp.transform.Find("canvasUiParent/canvasUi/Rewards/PvpRewItem1").GetComponent<PvpRewItem>();
        Assert.Equal(("5 tries", "10 tries"), (Txt(first, "txtCond").text, Txt(second, "txtCond").text));
        Assert.Equal(("2_11", "100"), (SpriteName(first, "GoodsItem/icon"), Txt(first, "GoodsItem/txtCount").text));
        // The reward tile's own background is clear, and only the met row shows a badge.
        Assert.Equal(Color.clear, first.transform.Find("GoodsItem").GetComponent<Image>().color);
        Assert.Equal((true, false, false), (Shown(first, "badge"), Shown(first, "clear"), Shown(second, "badge")));

        BigInteger dia = DataHandler.GetGoods(11);
        // Claiming the unmet row gives nothing. Claiming the met row twice gives 100 diamonds only
        // once, after which the row shows as cleared and closed with no badge.
        second.BtnGetReward();
        Assert.Equal(dia, DataHandler.GetGoods(11));
        first.BtnGetReward();
        first.BtnGetReward();
        Assert.Equal(dia + 100, DataHandler.GetGoods(11));
        Assert.Equal((false, true, true), (Shown(first, "badge"), Shown(first, "clear"), Shown(first, "close")));
    }

    [Fact]
    public void TabBarShowsItsArrowsAsItScrolls()
    {
        var tab = Make<TabWrapTop>();
        ScrollRect bar = tab.transform.Find("scrollTopBarParent/scrollTopBar").GetComponent<ScrollRect>();
        // One Step lets the bar lay out. Arrows show only toward content off screen: no left arrow
        // at 0, no right arrow at 1, and both at 0.5.
        EngineLoop.Step();
        bool[] Arrows() { return new[] { Shown(bar, "LeftArrow"), Shown(bar, "RightArrow") }; }
        bar.horizontalNormalizedPosition = 0f;
        Assert.Equal(new[] { false, true }, Arrows());
        bar.horizontalNormalizedPosition = 0.5f;
        Assert.Equal(new[] { true, true }, Arrows());
        bar.horizontalNormalizedPosition = 1f;
        Assert.Equal(new[] { true, false }, Arrows());
    }

    [Fact]
    public void TogglesShowTheirOnAndOffLook()
    {
        var icon = Make<ToggleButtonIcon>();
        var names = Make<ToggleName>();
        var check = Make<tglCheck>();
        var checkImg = Make<tglCheckImg>();
        // One Step lets each component set its first look. ToggleName hides its first four effect
        // texts when turned on; tglCheck goes from grey 166 at alpha 178 to white; tglCheckImg
        // turns black.
        EngineLoop.Step();
        Assert.Same(icon.offIcon, icon.GetComponent<Image>().sprite);
        icon.GetComponent<Toggle>().isOn = true;
        Assert.Same(icon.onIcon, icon.GetComponent<Image>().sprite);

        Assert.All(names.nameEffectText.Take(4), go => Assert.True(go.activeSelf));
        names.ToggleChanged(true);
        Assert.All(names.nameEffectText.Take(4), go => Assert.False(go.activeSelf));

        Assert.Equal(new Color(166 / 255f, 166 / 255f, 166 / 255f, 178 / 255f), check.image.color);
        check.transform.Find("toggleParent/toggle").GetComponent<Toggle>().isOn = true;
        Assert.Equal(Color.white, check.image.color);
        checkImg.transform.Find("toggleParent/toggle").GetComponent<Toggle>().isOn = true;
        Assert.Equal(Color.black, checkImg.image.color);
    }

    [Fact]
    public void ClickOnALinkInAChatLineFindsThatLink()
    {
        var line = Make<ChatLogClick>();
        var txt = line.GetComponent<TextMeshProUGUI>();
        txt.text = "Join <link=\"guild7\">my guild</link>!";
        txt.rectTransform.position = new Vector3(540f, 960f, 0f);
        // The text holds one link tag placed at (540, 960). The only sign of a found link is the
        // word Click written to the console, so console output is captured.
        line.Init(null, null);
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            // A tap at (100, 100), far from the text, writes nothing. A tap at (550, 950) lands on
            // the link.
            Input.Tap(new Vector2(100f, 100f));
            line.OnPointerClick(new PointerEventData { position = new Vector2(100f, 100f) });
            Assert.Equal("", log.ToString());
            Input.Tap(new Vector2(550f, 950f));
            line.OnPointerClick(new PointerEventData { position = new Vector2(550f, 950f) });
        }
        finally
        {
            // The console is restored in finally, so a failed assert cannot leave later output
            // going into the capture.
            Console.SetOut(stdout);
        }
        Assert.Equal("Click", log.ToString().Trim());
    }

    [Fact]
    public void ButtonPressPlaysTheButtonSound()
    {
        // The app's sound manager, new for this scene.
        var sounds = Make<SoundMgr>();
        var btn = Make<Button>("btnAny");
        var sound = btn.gameObject.AddComponent<GlobalBtnSound>();
        // The press must leave exactly one AudioSource playing, and its clip must be the BtnPress
        // entry of SoundMgr's private clipSfxs, read by reflection.
        btn.onClick.AddListener(sound.SFXBtnPress);
        btn.Press();
        AudioSource played = sounds.GetComponentsInChildren<AudioSource>().Single(a => a.isPlaying);
        AudioClip[] clips = (AudioClip[])typeof(SoundMgr).GetField("clipSfxs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sounds);
        Assert.Same(clips[(int)SoundName.BtnPress], played.clip);
    }

    [Fact]
    public void TestSceneStartsTheAddressablesAndItsLoadsRunThreeAtATime()
    {
        // The app's loader, new for this scene.
        Make<AddressableMgr>();
        Make<ZTestSceneMgr>();
        // One Step starts the test scene. Four cloth loads are requested at once: the third is
        // still loading and the fourth waits queued, so three run together, and the fourth loads
        // within five seconds.
        EngineLoop.Step();
        for (int id = 1; id <= 4; id++)
            AddressableMgr.LoadClothSpine(id, null);
        Assert.EndsWith("loading null", AddressableMgr.GetCosInfo(3));
        Assert.Contains("queued", AddressableMgr.GetCosInfo(4));
        Assert.True(EngineLoop.RunUntil(() => AddressableMgr.GetCosInfo(4).Contains("loaded"), 5f));
        // Icons load by type and id, here into the sprite named 2_11.
        Assert.Equal("2_11", AddressableMgr.GetIcon(2, 11).name);
    }
}
