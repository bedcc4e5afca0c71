/*
 * Sets up the battle scene once and builds every reusable battle transition. It resolves layers
 * and named UI children, and binds HP bars and the talk box to camera targets. It initialises the
 * player and enemy characters with their summons, pets and guardians. It pre-instantiates pooled
 * monsters, HP bars, damage texts and drop items, and wires the skill-slot buttons, wave bar and
 * result windows. It then builds six paused, non-auto-killed DOTween sequences for stage start,
 * death, stage change, area change, dungeon entry and the next dungeon stage. Those sequences
 * share imgBattleCover, doNotInterupt, the battle pause, iWave and the stage timer.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Spine.Unity;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using EnhancedUI.EnhancedScroller;

public partial class BattleMgr : SerializedMonoBehaviour
{


#region // init
/// <summary>
/// Everything the sequences touch is looked up or created here, so this must finish before any of
/// them is played. Each UI lookup uses a child name or a child index. Renaming or reordering a
/// child makes Find return null, and the following GetComponent then throws.
/// </summary>
private void InitObject()
{
	// LayerMask.NameToLayer returns -1 when a layer of that name is not defined in the project
	// settings.
	iLayerBg = LayerMask.NameToLayer("BG");
	iLayerChar = LayerMask.NameToLayer("Character");
	iLayerEffect = LayerMask.NameToLayer("Effect");

	trfChar = ivChar.transform;
	IVCameraController.SSetTarget(trfChar);

	Transform trfCvUI = canvasUI.transform;
	imgBattleCover = trfCvUI.Find("cover").GetComponent<UnityEngine.UI.Image>();
	trfHpBars = trfCvUI.Find("HpBars").GetComponent<RectTransform>();
	// HpBars child 0 must be the player's bar and child 1 the enemy character's bar (see below).
	// The pooled monster bars are instantiated after them, so they come later in the sibling
	// order.
	hpBarChar = trfHpBars.GetChild(0).GetComponent<HpBar>();
	trfDamages = trfCvUI.Find("Damages").GetComponent<RectTransform>();
	trfCharDamages = trfCvUI.Find("CharDamages").GetComponent<RectTransform>();
	trfTxts = trfCvUI.Find("Txts").GetComponent<RectTransform>();
	talkBox = trfTxts.GetChild(0).GetComponent<TalkBox>();

	// Each follower gets both cameras, the canvas rect it lives in, the world transform to follow
	// and a vertical offset. The level-up effect uses a fixed offset of 4.
	hpBarChar.SetCameraTarget(camMain, camUI, trfHpBars, ivChar.transform, F_AddYCharHp);
	talkBox.SetCameraTarget(camMain, camUI, trfTxts, ivChar.transform, F_AddYCharTalk);
	levelUpEffect.SetCameraTarget(camMain, camUI, trfTxts, ivChar.transform, 4f);

	// The player is initialised first, then given this manager and its HP bar, marked friendly and
	// set to the character class with index 0.
	ivChar.Init();
	ivChar.SetComponent(this, hpBarChar);
	ivChar.SetFriendly(true);
	ivChar.SetClassIndex(CreatureBase.eCreatureClass.character, 0);
	
	ivsummon.SetInit(this);
	for (int i=0; i<ivPets.Length; i++)
	{
		ivPets[i].Init();
		// Pets start switched off; the sequences summon them when a stage begins.
		ivPets[i].OffPet();
	}
	ivGuardian.Init();
	ivGuardian.OffGuardian();
	
	// The enemy character mirrors the player setup, but it is marked unfriendly, uses HpBars child
	// 1 and the charEnemy class.
	trfCharEnemy = ivCharEnemy.transform;
	hpBarCharEnemy = trfHpBars.GetChild(1).GetComponent<HpBar>();
	hpBarCharEnemy.SetCameraTarget(camMain, camUI, trfHpBars, ivCharEnemy.transform, F_AddYCharHp);
	ivCharEnemy.Init();
	ivCharEnemy.SetComponent(this, hpBarCharEnemy);
	ivCharEnemy.SetFriendly(false);
	ivCharEnemy.SetClassIndex(CreatureBase.eCreatureClass.charEnemy, 0);
	ivsummonEnemy.SetInit(this);
	for (int i=0; i<ivPetsEnemy.Length; i++)
	{
		ivPetsEnemy[i].Init();
		ivPetsEnemy[i].OffPet();
	}
	ivGuardianEnemy.Init();
	ivGuardianEnemy.OffGuardian();
	
	hpBarEnemies = new HpBar[I_ObjMonCnt];
	goMonsters = new GameObject[I_ObjMonCnt];
	trfMonsters = new Transform[I_ObjMonCnt];
	ivMonsters = new IVMonster[I_ObjMonCnt];
	// Pool slots are split by index into four classes, each with its own HP bar height. Slots 0–99
	// are normal, 100–105 elite and 106 boss; every slot from 107 up is bigboss. With I_ObjMonCnt
	// 110, slots 107–109 are bigboss. With I_ObjMonCnt 100 or less, every slot is normal.
	int normalEnd = 100;
	int eliteEnd = normalEnd + 6;
	int bossEnd = normalEnd + 6 + 1;
	for (int i=0; i<I_ObjMonCnt; i++)
	{
		goMonsters[i] = Instantiate(prfEnemy, trfEnemies);
		goMonsters[i].name = FormatString.CombineAllString("enemy", i.ToString());
		trfMonsters[i] = goMonsters[i].transform;
		ivMonsters[i] = goMonsters[i].GetComponent<IVMonster>();
		GameObject goHpBg = Instantiate(prfHpEnemy, trfHpBars);
		// Forces the bar to unit scale whatever scale the prefab carries once it sits under the
		// canvas.
		goHpBg.transform.localScale = Vector3.one;
		goHpBg.name = FormatString.CombineAllString("hpbar", i.ToString());
		hpBarEnemies[i] = goHpBg.GetComponent<HpBar>();
		ivMonsters[i].Init();
		ivMonsters[i].SetComponent(this, hpBarEnemies[i]);
		if (i < normalEnd)
		{
			hpBarEnemies[i].SetCameraTarget(camMain, camUI, trfHpBars, trfMonsters[i], F_AddYNormalHp);
			ivMonsters[i].SetClassIndex(CreatureBase.eCreatureClass.normal, i);
		}
		else if (i < eliteEnd)
		{
			hpBarEnemies[i].SetCameraTarget(camMain, camUI, trfHpBars, trfMonsters[i], F_AddYEliteHp);
			ivMonsters[i].SetClassIndex(CreatureBase.eCreatureClass.elite, i);
		}
		else if (i < bossEnd)
		{
			hpBarEnemies[i].SetCameraTarget(camMain, camUI, trfHpBars, trfMonsters[i], F_AddYBossHp);
			ivMonsters[i].SetClassIndex(CreatureBase.eCreatureClass.boss, i);
		}
		else
		{
			hpBarEnemies[i].SetCameraTarget(camMain, camUI, trfHpBars, trfMonsters[i], F_AddYAwakenStoneBossHp);
			ivMonsters[i].SetClassIndex(CreatureBase.eCreatureClass.bigboss, i);
		}
		// Every pooled monster and its bar start inactive until a wave activates them.
		goMonsters[i].SetActive(false);
		hpBarEnemies[i].gameObject.SetActive(false);
	}

	trfLvUpChar = ptcLvUpChar.GetComponent<Transform>();
	trfGoldDrops = new Transform[ptcGoldDrops.Length];
	// Each gold drop gets a move tween and a scale tween that are paused and not auto-killed, so
	// they can be reused. The move's end point is the character position read at this moment.
	twcGoldDropMoves = new TweenerCore<Vector3, Vector3, VectorOptions>[ptcGoldDrops.Length];
	twcGoldDropScales = new TweenerCore<Vector3, Vector3, VectorOptions>[ptcGoldDrops.Length];
	for (int i=0; i<ptcGoldDrops.Length; i++)
	{
		// The for-loop variable is shared across iterations, so the completion closure needs its
		// own copy to stop and hide the right drop.
		int index = i;
		trfGoldDrops[i] = ptcGoldDrops[i].GetComponent<Transform>();
		twcGoldDropMoves[i] = trfGoldDrops[i].DOMove(trfChar.position, .3f)
					.SetEase(Ease.OutCubic)
					.OnComplete(() =>
					{
						ptcGoldDrops[index].Stop();
						trfGoldDrops[index].gameObject.SetActive(false);
					})
					.SetAutoKill(false)
					.Pause();
		// The scale tween shrinks the drop toward Global.V3_001 over 0.25 seconds, finishing
		// slightly before the 0.3-second move.
		twcGoldDropScales[i] = trfGoldDrops[i].DOScale(Global.V3_001, .25f)
					.SetEase(Ease.OutCubic)
					.SetAutoKill(false)
					.Pause();
	}

	// Skills on both sides receive this manager before any of them is used.
	foreach(KeyValuePair<int, IVSkill> pair in dicIvSkill)
		pair.Value.Init(this);
	foreach(KeyValuePair<int, IVSkill> pair in dicIvSkillEnemy)
		pair.Value.Init(this);

	// Drop items are pre-made and hidden so they can be reused instead of instantiated during
	// battle.
	dropItemPool = new DropItemObject[dropItemPoolCount];
	for (int i=0; i<dropItemPoolCount; i++)
	{
		dropItemPool[i] = Instantiate(prfDropItem, trfDropItem);
		dropItemPool[i].gameObject.SetActive(false);
	}
	

	// RB area
	int presetCnt = DataHandler.PlayData.skillPresets.Length;
	// The slot count comes from preset 0, so at least one preset must exist; the other presets are
	// read with the same count.
	int skillSlotCnt = DataHandler.PlayData.skillPresets[0].Length;
	btnSkillPresets = new ButtonIV[presetCnt];
	btnSkills = new Button[skillSlotCnt];
	goSkillEmptys = new GameObject[skillSlotCnt];
	imgSkills = new Image[skillSlotCnt];
	imgSkillBg = new Image[skillSlotCnt];
	imgSkillCovers = new Image[skillSlotCnt];
	txtSkills = new TextMeshProUGUI[skillSlotCnt];
	iSkillIds = new int[skillSlotCnt];
	fSkillTimes = new float[skillSlotCnt];
	fSkillTicks = new float[skillSlotCnt];
	dicSkillIndex = new Dictionary<int, int>();
	fSkillEnemyTicks = new float[skillSlotCnt];
	dicSkillEnemyIndex = new Dictionary<int, int>();

	int rbChildCnt = trfRB.childCount;
	// Example: with 3 presets and 6 slots, children 0–2 become preset buttons and children 3–8
	// become slots 0–5. Child 9 gives slot index 6 and ends the loop.
	for (int i=0; i<rbChildCnt; i++)
	{
		int ii = i;
		if (i<presetCnt)	{
			btnSkillPresets[ii] = trfRB.GetChild(i).GetComponent<ButtonIV>();
		}
		else
		{
			// Children of trfRB are laid out as the preset buttons first, then the skill slots.
			// Subtracting presetCnt turns a child index into a slot index. Children beyond the slot
			// count, such as btnAuto, stop the loop.
			ii = ii - presetCnt;
			if (ii >= skillSlotCnt)	{
				break;
			}
			btnSkills[ii] = trfRB.GetChild(i).GetComponent<Button>();
			// Each slot must hold children named ic, icon, bg, cover and txtSec. Slots start
			// non-interactable.
			goSkillEmptys[ii] = btnSkills[ii].transform.Find("ic").gameObject;
			imgSkills[ii] = btnSkills[ii].transform.Find("icon").GetComponent<Image>();
			imgSkillBg[ii] = btnSkills[ii].transform.Find("bg").GetComponent<Image>();
			imgSkillCovers[ii] = btnSkills[ii].transform.Find("cover").GetComponent<Image>();
			txtSkills[ii] = btnSkills[ii].transform.Find("txtSec").GetComponent<TextMeshProUGUI>();
			btnSkills[ii].interactable = false;
		}
	}


	// Runs after the slot arrays are filled, since it works on the slot buttons and images found
	// above.
	SetSkillPreset();

	// The auto button is found by name rather than position, and its sprite and first child are
	// set to match bAutoSkill.
	imgBtnAuto = trfRB.Find("btnAuto").GetComponent<Image>();
	goAuto = imgBtnAuto.transform.GetChild(0).gameObject;
	if (bAutoSkill)	{
		imgBtnAuto.sprite = sprAuto;
		goAuto.SetActive(true);
	}
	else
	{
		imgBtnAuto.sprite = sprAutoOff;
		goAuto.SetActive(false);
	}
	// battle info
	txtBattleStage = trfStageInfo.Find("txtStage").GetComponent<TextMeshProUGUI>();
	txtBattleTime = trfStageInfo.Find("txtTime").GetComponent<TextMeshProUGUI>();
	btnBattleRetry = trfStageInfo.Find("btnRetry").GetComponent<Button>();
	imgBattleRetry = btnBattleRetry.GetComponent<Image>();
	Transform trfWaveBar = trfStageInfo.Find("WaveBar");
	imgBattleWave = trfWaveBar.Find("WaveBarFill").GetComponent<Image>();
	imgWaveBoss = trfWaveBar.Find("WaveBoss").GetComponent<Image>();
	goWaveBossArrow = trfWaveBar.Find("BossArrow").gameObject;
	// Boss-icon pulse: scale up to 1.08 in 0.12 s, back in 0.12 s, then wait 0.76 s, giving a
	// one-second cycle. It loops forever. SetUpdate(true) makes it run regardless of
	// Time.timeScale. The sequence is not stored and starts playing immediately.
	DOTween.Sequence()
					.SetAutoKill(false)
					.SetUpdate(true)
					.Append(imgWaveBoss.GetComponent<RectTransform>().DOScale(new Vector3(1.08f, 1.08f, 1f), 0.12f))
					.Append(imgWaveBoss.GetComponent<RectTransform>().DOScale(Vector3.one, 0.12f))
					.AppendInterval(0.76f)
					.SetLoops(-1)
					.Play();
	Transform trfWaveContent = trfWaveBar.Find("Content");
	int contentChildCnt = trfWaveContent.childCount;
	// One capsule image per child of Content; the first child of each capsule is its arrow.
	imgWaveCapsule = new Image[contentChildCnt];
	goWaveCapsuleArrow = new GameObject[contentChildCnt];
	for (int i=0; i<contentChildCnt; i++)
	{
		imgWaveCapsule[i] = trfWaveContent.GetChild(i).GetComponent<Image>();
		goWaveCapsuleArrow[i] = imgWaveCapsule[i].transform.GetChild(0).gameObject;
	}

	// stage success
	stageSuccessGoodsItem = stageSuccessWindow.transform.Find("bg").Find("GetGoodsScroll").GetChild(0).GetComponentsInChildren<GoodsItem>(true);
	// Reached by a fixed child-index path, so it depends on the exact hierarchy of the awaken
	// success window.
	awakenNumber = awakenSuccessWindow.transform.Find("bg").Find("GetGoodsScroll").GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();

	// stage failed
	Transform trfCvFailUI = canvasStageFail.transform;
	groupButtonFailed = trfCvFailUI.Find("GroupButtonFailed").gameObject;
	txtFailed = trfCvFailUI.Find("txtFailed").GetComponent<TextMeshProUGUI>();
	txtJellySad = trfCvFailUI.Find("sadJelly").GetChild(0).GetComponent<TextMeshProUGUI>();
	txtClose = trfCvFailUI.Find("imgClose").GetChild(0).GetComponent<TextMeshProUGUI>();
	// Texts are taken in pairs: even index is the kind label and odd index the go label. Example:
	// 10 texts fill pairs 0–4. An odd count or more than 10 texts would index past an array.
	txtLevelUpKind = new TextMeshProUGUI[5];
	txtLevelUpGo = new TextMeshProUGUI[5];
	TextMeshProUGUI[] txtLevelUps = groupButtonFailed.GetComponentsInChildren<TextMeshProUGUI>(true);
	for (int i=0; i<txtLevelUps.Length; i+=2)
	{
		txtLevelUpKind[i/2] = txtLevelUps[i];
		txtLevelUpGo[i/2] = txtLevelUps[i+1];
	}

	// pvp
	txtPvpTime = trfPvp.Find("txtTime").GetComponent<TextMeshProUGUI>();
	sldPvpMyHp = trfPvp.Find("sldMyHp").GetComponent<Slider>();
	sldPvpEnemyHp = trfPvp.Find("sldEnemyHp").GetComponent<Slider>();

	// Runs after the stage, fail and PvP text fields are assigned.
	UnlockCheck();
	Localize();


	// dmgtxt
	goDmgTxts = new GameObject[I_ObjDamCnt];
	trfDmgTxts = new RectTransform[I_ObjDamCnt];
	txtDmgTxts = new TextMeshProUGUI[I_ObjDamCnt];
	dtaDmgTxts = new DOTweenAnimation[I_ObjDamCnt];
	goCharDmgTxts = new GameObject[I_ObjDamCnt];
	trfCharDmgTxts = new RectTransform[I_ObjDamCnt];
	txtCharDmgTxts = new TextMeshProUGUI[I_ObjDamCnt];
	dtaCharDmgTxts = new DOTweenAnimation[I_ObjDamCnt];
	for (int i=0; i<I_ObjDamCnt; i++)
	{
		goDmgTxts[i] = Instantiate(prfDmgTxt, trfDamages);
		goCharDmgTxts[i] = Instantiate(prfCharDmgTxt, trfCharDamages);
		goDmgTxts[i].name = FormatString.CombineAllString("txtdam", i.ToString());
		goCharDmgTxts[i].name = FormatString.CombineAllString("txtdam", i.ToString());
		trfDmgTxts[i] = goDmgTxts[i].GetComponent<RectTransform>();
		txtDmgTxts[i] = goDmgTxts[i].GetComponent<TextMeshProUGUI>();
		dtaDmgTxts[i] = goDmgTxts[i].GetComponent<DOTweenAnimation>();
		trfCharDmgTxts[i] = goCharDmgTxts[i].GetComponent<RectTransform>();
		txtCharDmgTxts[i] = goCharDmgTxts[i].GetComponent<TextMeshProUGUI>();
		dtaCharDmgTxts[i] = goCharDmgTxts[i].GetComponent<DOTweenAnimation>();
	}


	// stage start
	seqStartStage = DOTween.Sequence().SetAutoKill(false).SetUpdate(false)
	.AppendCallback(() =>
	{
		imgBattleCover.color = Color.black;
		imgBattleCover.gameObject.SetActive(true);
		IVCameraController.SMoveCamera(V3_CharOrigin);
		// Timer, wave counter and wave capsules are reset before the stage's background and
		// monster area are loaded.
		iStageTimeLeft = DataHandler.Const.stageTimeout;
		txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
		iWave = 1;
		iTotalWave = GetWaveTotal();
		SetWaveCapsule(iTotalWave);
		SetBg(DataHandler.GetArea(DataHandler.PlayData.curStage).bgId);
		InitMonArea(false);
		SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
	})
	.Append(imgBattleCover.DOFade(0f, 1f))
	.AppendCallback(() =>
	{
		SRefreshCharCloth();
		imgBattleCover.gameObject.SetActive(false);
		ivChar.ResetDebuff();
		ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
		// The player is summoned at a far-off point and only moved to V3_CharOrigin in the step
		// 0.3 s later.
		ivChar.Summon(new Vector3(10000f, 10000f, 0f));
		StartCoroutine("LightCharOn");
		SRefreshCharCloth();
		SkillFade(false, true);
	})
	.AppendInterval(0.3f)
	.AppendCallback(() =>
	{
		ivChar.transform.position = V3_CharOrigin;
		SRefreshCharCloth();
		if (SoundMgr.EfcOn) {asSummon.Play();}
	})
	.AppendInterval(0.5f)
	.AppendCallback(() =>
	{
		ShowTalkBox();
		SummonMonStage();
		IVCameraController.SSetTrace(true);
		// The battle unpauses only after the monsters are summoned and camera tracing is back on.
		CreatureBase.SetBattlePause(false);
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Summon();
		}
		ivGuardian.Summon();
	})
	.Pause();

	// stage die
	seqDieStage = DOTween.Sequence().SetAutoKill(false).SetUpdate(false)
	.AppendCallback(() => 
	{
		// doNotInterupt stays true from here until the final step of this sequence sets it false.
		doNotInterupt = true;
		CreatureBase.SetBattlePause(true);
		IVCameraController.SSetTrace(false);
		StartCoroutine("LightCharOff");
	})
	.AppendInterval(1f)
	.AppendCallback(() =>
	{
		imgBattleCover.gameObject.SetActive(true);
	})
	.Append(imgBattleCover.DOFade(1f, 0.5f))
	.AppendCallback(() =>
	{
		StopAllSkill();
		UnsummonMon();
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].OffPet();
		}
		OpenFailScroll();
		talkBox.HideObject();

		// If the camera range was widened, such as by the enhance-stone dungeon, the background
		// scroll is reset and the range returned to 25 before the restart.
		if (BgAndCameraChange)
		{
			ResetBgScroll();
			IVCameraController.CameraXRangeChange(25);
			BgAndCameraChange = false;
		}

		// Depth follows height: z becomes twice y. If the origin's y were 1, z would be 2.
		Vector3 v3Temp = V3_CharOrigin;
		v3Temp.z = v3Temp.y * 2f;
		trfChar.position = v3Temp; // z depth
		IVCameraController.SMoveToCamera(0.8f, trfChar.position);

		iStageTimeLeft = DataHandler.Const.stageTimeout;
		txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
		iWave = 1;
		iTotalWave = GetWaveTotal();
		SetWaveCapsule(iTotalWave);
		GetStageItemGetPercent();
		// The background and monster area are reloaded only when bChangeArea is set. The same flag
		// decides the forced unload after the fade-out.
		if (bChangeArea)	{
			SetBg(DataHandler.GetArea(DataHandler.PlayData.curStage).bgId);
			InitMonArea(false);
		}
		SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
		StageMgr.SRefreshStage();
		SoundMgr.SPlayBgm(2);
		SkillFade(false, true);
	})
	.Append(imgBattleCover.DOFade(0f, 0.5f))
	.AppendInterval(2.5f)
	.AppendCallback(() =>
	{
		CloseFailScroll();
		if (bChangeArea)	{	AddressableMgr.SForceUnload();	}
		imgBattleCover.gameObject.SetActive(false);
		ivChar.ResetDebuff();
		ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
		// The reset position is saved, the player summoned off-screen, and the saved position
		// restored 0.3 s later.
		summonPos = ivChar.transform.position;
		ivChar.transform.position = new Vector3(10000f, 10000f, 0f);
		ivChar.Summon();

		StartCoroutine("LightCharOn");
	})
	.AppendInterval(0.3f)
	.AppendCallback(() =>
	{
		SRefreshCharCloth();
		ivChar.transform.position = summonPos;
		if (SoundMgr.EfcOn){asSummon.Play();}
	})
	.AppendInterval(0.5f)
	.AppendCallback(() =>
	{
		ShowTalkBox();
		SummonMonStage();
		IVCameraController.SSetTrace(true);
		CreatureBase.SetBattlePause(false);
		SetCharCostume();
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Summon();
		}
		ivGuardian.Summon();
		doNotInterupt = false;
	})
	.Pause();

	// stage change
	seqChangeStage = DOTween.Sequence().SetAutoKill(false).SetUpdate(false)
	.AppendCallback(() => 
	{
		doNotInterupt = true;
		CreatureBase.SetBattlePause(true);
		IVCameraController.SSetTrace(false);
		// Rewards are granted once per clear; bClear is cleared so a replay of this sequence does
		// not grant them again.
		if (bClear)
		{
			bool blvup = AddStageExpGold();
			MissionMgr.SRefreshMission();
			if (blvup)
			{
				// The level-up particle and player level UI are refreshed only when
				// AddStageExpGold reports a level-up.
				PlayPtcLvUp(trfChar.position);
				GameUIMgr.SSetPlayerLv();
			}
			bClear = false;
		}
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		UnsummonMon();
		if (SoundMgr.EfcOn) {asUnsummon.Play();}
		ivChar.Unsummon();
		ivsummon.ForceUnSummon();
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Unsummon();
		}
		ivGuardian.Unsummon();
		StartCoroutine("LightCharOff");
	})
	.AppendInterval(1.2f)
	.AppendCallback(() =>
	{
		CloseSuccessWindow();
		StopAllSkill();
		talkBox.HideObject();

		// Same depth rule as elsewhere; the camera moves there over 1.5 s while the screen stays
		// visible.
		Vector3 v3Temp = V3_CharOrigin;
		v3Temp.z = v3Temp.y * 2f;
		trfChar.position = v3Temp; // z depth
		IVCameraController.SMoveToCamera(1.5f, trfChar.position);
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		// The content unlock check runs only when isUnlockCheck is set, using the cleared stage.
		if (isUnlockCheck)	{	ContentUnlockCheck(DataHandler.PlayData.clearStage);	}
		iStageTimeLeft = DataHandler.Const.stageTimeout;
		txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
		iWave = 1;
		iTotalWave = GetWaveTotal();
		SetWaveCapsule(iTotalWave);
		GetStageItemGetPercent();
		SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
		ivChar.ResetDebuff();
		ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
		// The character is summoned directly at the position set two steps earlier, with no
		// off-screen detour.
		ivChar.Summon();
		StartCoroutine("LightCharOn");
		StageMgr.SRefreshStage();
		SoundMgr.SPlayBgm(2);
		SkillFade(false, true);
	})
	.AppendInterval(0.3f)
	.AppendCallback(() =>
	{
		SRefreshCharCloth();
		if (SoundMgr.EfcOn) {asSummon.Play();}
	})
	.AppendInterval(0.5f)
	.AppendCallback(() =>
	{
		ShowTalkBox();
		SummonMonStage();
		IVCameraController.SSetTrace(true);
		CreatureBase.SetBattlePause(false);
		SetCharCostume();
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Summon();
		}
		ivGuardian.Summon();
		doNotInterupt = false;
	})
	.Pause();

	// area change
	seqChangeArea = DOTween.Sequence().SetAutoKill(false).SetUpdate(false)
	.AppendCallback(() => 
	{
		// Unlike the stage change, an area change hides the screen behind the cover. It always
		// reloads the background and monster area and always forces an Addressables unload after
		// fading back in.
		doNotInterupt = true;
		CreatureBase.SetBattlePause(true);
		IVCameraController.SSetTrace(false);
		if (bClear)
		{
			MissionMgr.SRefreshMission();
			// Rewards are granted here after the mission refresh, the reverse of the order in the
			// stage-change sequence.
			if (AddStageExpGold())
			{
				PlayPtcLvUp(trfChar.position);
				GameUIMgr.SSetPlayerLv();
			}
			bClear = false;
		}
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		UnsummonMon();
		if (SoundMgr.EfcOn) {asUnsummon.Play();}
		ivChar.Unsummon();
		ivsummon.ForceUnSummon();
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Unsummon();
		}
		ivGuardian.Unsummon();
		StartCoroutine("LightCharOff");
	})
	.AppendInterval(1.2f)
	.AppendCallback(() =>
	{
		imgBattleCover.gameObject.SetActive(true);
		CloseSuccessWindow();
	})
	.Append(imgBattleCover.DOFade(1f, 0.5f))
	.AppendCallback(() =>
	{
		StopAllSkill();
		talkBox.HideObject();

		if (BgAndCameraChange)
		{
			ResetBgScroll();
			IVCameraController.CameraXRangeChange(25);
			BgAndCameraChange = false;
		}

		Vector3 v3Temp = V3_CharOrigin;
		v3Temp.z = v3Temp.y * 2f;
		trfChar.position = v3Temp; // z depth
		IVCameraController.SMoveCamera(trfChar.position);

		if (isUnlockCheck)	{	ContentUnlockCheck(DataHandler.PlayData.clearStage);	}
		iStageTimeLeft = DataHandler.Const.stageTimeout;
		txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
		iWave = 1;
		iTotalWave = GetWaveTotal();
		SetWaveCapsule(iTotalWave);
		GetStageItemGetPercent();
		SetBg(DataHandler.GetArea(DataHandler.PlayData.curStage).bgId);
		InitMonArea(false);
		SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
		StageMgr.SRefreshStage();
		SoundMgr.SPlayBgm(2);
		SkillFade(false, true);
	})
	.AppendInterval(0.2f)
	.Append(imgBattleCover.DOFade(0f, 0.5f))
	.AppendCallback(() =>
	{
		AddressableMgr.SForceUnload();	
		imgBattleCover.gameObject.SetActive(false);
		ivChar.ResetDebuff();
		ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
		ivChar.Summon();

		StartCoroutine("LightCharOn");
	})
	.AppendInterval(0.3f)
	.AppendCallback(() =>
	{
		SRefreshCharCloth();
		if (SoundMgr.EfcOn){asSummon.Play();}
	})
	.AppendInterval(0.5f)
	.AppendCallback(() =>
	{
		ShowTalkBox();
		SummonMonStage();
		IVCameraController.SSetTrace(true);
		CreatureBase.SetBattlePause(false);
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Summon();
		}
		ivGuardian.Summon();
		doNotInterupt = false;
	})
	.Pause();

	// dungeon enter
	seqDungeonArea = DOTween.Sequence().SetAutoKill(false).SetUpdate(false)
	.AppendCallback(() => 
	{
		doNotInterupt = true;
		CreatureBase.SetBattlePause(true);
		IVCameraController.SSetTrace(false);
		// Entering a dungeon clears bClear without granting stage rewards.
		if (bClear) 
		{
			bClear = false;
		}
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		UnsummonMon();
		if (SoundMgr.EfcOn) {asUnsummon.Play();}
		ivChar.Unsummon();
		ivsummon.ForceUnSummon();
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Unsummon();
		}
		ivGuardian.Unsummon();
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		imgBattleCover.gameObject.SetActive(true);
		CloseSuccessWindow();
	})
	.Append(imgBattleCover.DOFade(1f, 0.5f))
	.AppendCallback(() =>
	{
		SetBg(DungeonMgr.GetDungeonBg());
		// Any earlier widened camera range is reset to 25 first. The enhance-stone branch below
		// can then widen it to 1000 again and set the flag so the next stage or area transition
		// undoes it.
		if (BgAndCameraChange)
		{
			ResetBgScroll();
			IVCameraController.CameraXRangeChange(25);
			BgAndCameraChange = false;
		}

		StopAllSkill();
		Vector3 v3Temp;
		// Start position by dungeon kind: enhance stone is fixed at (-20, 2), guardian at (-20,
		// -6) with the robot activated, and any other kind is random within V3_DgSummonMin to
		// V3_DgSummonMax.
		if (DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.EnhanceStoneDG)
		{
			v3Temp = new Vector3(-20f, 2f, 0f);
			IVCameraController.CameraXRangeChange(1000);
			BgAndCameraChange = true;
		}
		else if (DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.GuardianDG)
		{
			v3Temp = new Vector3(-20f, -6f, 0f); // X 값은 위의 강화석건드리는 X 값에 맞게
			GuardianMgr.setActiveRobot(true);
		}
		else
		{
			v3Temp = new Vector3(UnityEngine.Random.Range(V3_DgSummonMin.x, V3_DgSummonMax.x), UnityEngine.Random.Range(V3_DgSummonMin.y, V3_DgSummonMax.y), 0f);
		}
		
		// Example: the enhance-stone y of 2 gives z 4; the guardian y of -6 gives z -12.
		v3Temp.z = v3Temp.y * 2f;
		trfChar.position = v3Temp; // z depth
		IVCameraController.SMoveCamera(trfChar.position);

		SetDungeonSetting(false);
		// The timer text shows iStageTimeLeft as it stands after SetDungeonSetting, rather than
		// resetting it to the stage timeout.
		txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
		iWave = 1;
		InitMonDungeon();
		// A dungeon kind not listed leaves the current background music unchanged.
		switch (DungeonMgr.GetDungeonKind())
		{
			case DungeonMgr.DungeonKind.GoldDG: SoundMgr.SPlayBgm(3); break;
			case DungeonMgr.DungeonKind.EnhanceStoneDG: SoundMgr.SPlayBgm(4); break;
			case DungeonMgr.DungeonKind.PetDG: SoundMgr.SPlayBgm(5); break;
			case DungeonMgr.DungeonKind.AwakenStoneDG: SoundMgr.SPlayBgm(6); break;
			case DungeonMgr.DungeonKind.AwakenDG: SoundMgr.SPlayBgm(7); break;
			case DungeonMgr.DungeonKind.GuardianDG: SoundMgr.SPlayBgm(8); break;
		}
		SkillFade(false, true);
	})
	.AppendInterval(0.2f)
	.Append(imgBattleCover.DOFade(0f, 0.5f))
	.AppendCallback(() =>
	{
		imgBattleCover.gameObject.SetActive(false);
		ivChar.ResetDebuff();
		ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
		ivChar.Summon();
	})
	.AppendInterval(0.3f)
	.AppendCallback(() =>
	{
		SRefreshCharCloth();
		if (SoundMgr.EfcOn){asSummon.Play();}
	})
	.AppendInterval(0.5f)
	.AppendCallback(() =>
	{
		ShowTalkBox();
		SummonMonDungeon();
		IVCameraController.SSetTrace(true);
		CreatureBase.SetBattlePause(false);
		// The dungeon exit button is shown only once the dungeon battle has started.
		DungeonMgr.OnOffBtnDungeonOut(true);
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Summon();
		}
		ivGuardian.Summon();
		doNotInterupt = false;
	})
	.Pause();

	// Dungeon Next stage
	seqDungeonStageArea = DOTween.Sequence().SetAutoKill(false).SetUpdate(false)
	.AppendCallback(() => 
	{
		// The next-dungeon-stage path has no cover fade and no reward handling.
		doNotInterupt = true;
		CreatureBase.SetBattlePause(true);
		IVCameraController.SSetTrace(false);
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		UnsummonMon();
		if (SoundMgr.EfcOn) {asUnsummon.Play();}
		ivChar.Unsummon();
		ivsummon.ForceUnSummon();
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Unsummon();
		}
		ivGuardian.Unsummon();
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		StopAllSkill();
		talkBox.HideObject();

		// The new position is random within the stage summon range V3_SummonMin to V3_SummonMax,
		// not the dungeon range used on entry.
		Vector3 v3Temp = new Vector3(UnityEngine.Random.Range(V3_SummonMin.x, V3_SummonMax.x), UnityEngine.Random.Range(V3_SummonMin.y, V3_SummonMax.y), 0f);
		v3Temp.z = v3Temp.y * 2f;
		trfChar.position = v3Temp; // z depth
		IVCameraController.SMoveToCamera(0.8f, trfChar.position);
	})
	.AppendInterval(.8f)
	.AppendCallback(() =>
	{
		SetDungeonSetting(false);
		txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
		iWave = 1;
		// The wave is set from the current dungeon level and wave 1.
		SetDungeonWave(DungeonMgr.GetDungeonLevel(), iWave);
		ivChar.ResetDebuff();
		ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
		ivChar.Summon();
		SkillFade(false, true);
	})
	.AppendInterval(0.3f)
	.AppendCallback(() =>
	{
		SRefreshCharCloth();
		if (SoundMgr.EfcOn) {asSummon.Play();}
	})
	.AppendInterval(0.5f)
	.AppendCallback(() =>
	{
		ShowTalkBox();
		SummonMonDungeon();
		IVCameraController.SSetTrace(true);
		CreatureBase.SetBattlePause(false);
		for (int i=0; i<ivPets.Length; i++)
		{
			ivPets[i].Summon();
		}
		ivGuardian.Summon();
		doNotInterupt = false;
	})
	.Pause();

	// Counts this initialisation as one finished loading step.
	iLoading--;
}
#endregion
}
