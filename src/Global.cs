/*
 * Shared constants and helpers for the UI. They cover BigInteger powers of ten, version parts,
 * localization keys, save names, common vectors and colours, and two small maths helpers. Every
 * field is const or static readonly. The rarity colour tables and STR_Rarity share one index
 * range, 0 to 7, and CLR_RarityBack[0] is the colour the item views give empty lines.
 */
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public static class Global
{
	public static readonly BigInteger Bi10_6 = new BigInteger(1000000L);

	public static readonly BigInteger Bi10_12 = new BigInteger(1000000000000L);

	public static readonly BigInteger Bi10_18 = new BigInteger(1000000000000000000L);

	/// <summary>
	/// 10^24 exceeds the range of long (about 9.2 × 10^18), so it is built by multiplying two
	/// BigIntegers rather than from a long literal; 10^18 still fits in a long.
	/// </summary>
	public static readonly BigInteger Bi10_24 = Bi10_12 * Bi10_12;

	/// <summary>
	/// Built the same way, as 10^12 × 10^18.
	/// </summary>
	public static readonly BigInteger Bi10_30 = Bi10_12 * Bi10_18;

	public const int MajorVer = 0;

	public const int MinorVer = 1;

	public const int DetailVer = 0;

	public const int SubVer = 0;

	public const int CVer = 0;

	public const string ServerType = "Z";

	public const char Platform = 'G';

	public const string Store = "google";

	public const int GameVer = 1;

	public const string MURL_Review = "url_review_g";

	public const string MURL_EEA = "http://adservice.google.com/getconfig/pubvendors";

	public const string MURL_Community = "url_community";

	public const string MURL_Terms = "url_terms";

	public const string MURL_ShopTerms = "url_shopterms";

	public const string MURL_Privacy = "url_privacy";

	/// <summary>
	/// These keys have the same form as the keys passed to LocalizationText.GetText elsewhere in
	/// these views.
	/// </summary>
	public const string STR_OK = "all_ok";

	public const string STR_YES = "all_yes";

	public const string STR_NO = "all_no";

	public const string STR_CANCEL = "all_cancel";

	public const string STR_MIN = "all_min";

	public const string STR_MAX = "all_max";

	public const string STR_SET = "all_set";

	public const string STR_CONFIRM = "all_confirm";

	public const string STR_REWARD = "all_reward";

	public const string STR_REWARDGET = "all_rewardget";

	public const string STR_USE = "all_use";

	public const string STR_Saved = "msg_saved";

	public const string STR_Applied = "msg_applied";

	public const string STR_NoGoods = "msg_nogood";

	public const string STR_NoMaterials = "msg_nomaterial";

	public const string STR_NoItems = "msg_noitem";

	public const string STR_Included = "msg_included";

	public const string STR_CheckNetwork = "msg_checknetwork";

	public const string STR_Prepare = "msg_prepare";

	public const string ES3_StartMain = "sm.es3";

	public const string ES3_PlayGoods = "pg.es3";

	public const string ES3_PlayBox = "pb.es3";

	public const string ES3_PlayDatas = "pd.es3";

	public const string ES3_PlayRecord = "pr.es3";

	public const string ES3_CharAwaken = "cawa.es3";

	public const string ES3_PlayIcon = "pi.es3";

	public const string ES3_PlayTitle = "pt.es3";

	public const string ES3_Pass = "cps.es3";

	public const string ES3_Notice = "nc.es3";

	public const string ES3_AdBuff = "ab.es3";

	public const string ES3_DgPreset = "dps.es3";

	public const string ES3_Login = "login";

	public const string ES3_Language = "language";

	public const string ES3_Bgm = "bgm";

	public const string ES3_BgmVol = "bgmvol";

	public const string ES3_EfcVol = "efcvol";

	public const string ES3_VoiceVol = "voicevol";

	public const string ES3_Zoom = "zoom";

	public const string ES3_Shake = "shake";

	public const string ES3_DamageText = "dmgtxt";

	public const string ES3_SkillEffect = "skilleffect";

	public const string ES3_LowOption = "lowoption";

	public const string ES3_AutoSleep = "autosleep";

	public const string ES3_Notify = "notify";

	public const string ES3_NightNotify = "nightNotify";

	public const string ES3_TestMod = "testmod";

	public const string ES3_EventTrade = "tradeevent";

	public const string ES3_EventRaise = "raiseevent";

	public const string ES3_EventRoulette = "rouletteevent";

	/// <summary>
	/// Contains a {0} placeholder, so it must go through string.Format before use.
	/// </summary>
	public const string ES3_Server = "sv{0}.es3";

	public const string ES3_PetSpiritRarity = "psrarities";

	public const string ES3_ChatBlock = "chatblock";

	public static readonly float MultiSize = 0.75f;

	/// <summary>
	/// A uniform scale of MultiSize on all axes. The XRev variants negate x, which mirrors an
	/// object when used as its local scale.
	/// </summary>
	public static readonly Vector3 V3_1 = new Vector3(MultiSize, MultiSize, MultiSize);

	public static readonly Vector3 V3_1XRev = new Vector3(-MultiSize, MultiSize, MultiSize);

	public static readonly float DispSize = 0f;

	/// <summary>
	/// With DispSize at 0, this is the zero vector.
	/// </summary>
	public static readonly Vector3 V3_1G = new Vector3(DispSize, DispSize, DispSize);

	public static readonly Vector3 oneRev = new Vector3(-1f, 1f, 1f);

	public static readonly Vector3 V3_001 = new Vector3(0.01f, 0.01f, 0.01f);

	public static readonly Vector3 V3_001XRev = new Vector3(-0.01f, 0.01f, 0.01f);

	public static readonly Vector3 V3_Camera = new Vector3(0f, 1.5f, -2f);

	public static readonly Vector3 V3_RotRev = new Vector3(0f, 180f, 0f);

	/// <summary>
	/// White with zero alpha, so an Image given this colour draws nothing. The effect views use it
	/// to hide lock icons on empty lines.
	/// </summary>
	public static readonly Color CLR_Trans = new Color(1f, 1f, 1f, 0f);

	public static readonly Color CLR_White = new Color(1f, 1f, 1f);

	/// <summary>
	/// Channels written as byte values over 255 convert to Unity's 0-1 float range; for example,
	/// 233f / 255f is about 0.914.
	/// </summary>
	public static readonly Color CLR_TextYellow = new Color(1f, 233f / 255f, 109f / 255f);

	public static readonly Color CLR_TextRed = new Color(1f, 114f / 255f, 114f / 255f);

	public static readonly Color CLR_BtnBlue = new Color(63f / 255f, 161f / 255f, 252f / 255f);

	public static readonly Color CLR_BtnDia = new Color(114f / 255f, 126f / 255f, 1f);

	public static readonly Color CLR_BtnMileage = new Color(1f, 193f / 255f, 0f);

	public static readonly Color CLR_PresetEmpty = new Color(179f / 255f, 179f / 255f, 179f / 255f, 1f);

	public static readonly Color CLR_FrontNotHave = new Color(1f, 1f, 1f, 0.5f);

	public static readonly Color CLR_BackPetSpirit = new Color(173f / 255f, 56f / 255f, 217f / 255f);

	public static readonly Color CLR_BackCos = new Color(156f / 255f, 200f / 255f, 1f);

	public static readonly Color CLR_Empty = new Color(0f, 0f, 0f, 0f);

	public static readonly Color CLR_Mint = new Color(56f / 255f, 240f / 255f, 216f / 255f);

	public static readonly Color[] CLR_Title = new Color[6]
	{
		new Color(213f / 255f, 213f / 255f, 213f / 255f),
		new Color(1f, 161f / 255f, 86f / 255f),
		new Color(118f / 255f, 194f / 255f, 1f),
		new Color(203f / 255f, 1f, 150f / 255f),
		new Color(230f / 255f, 80f / 255f, 81f / 255f),
		new Color(1f, 245f / 255f, 150f / 255f)
	};

	/// <summary>
	/// Indexed by an ability's rarity, so rarity must be 0 to 7; a larger value throws
	/// IndexOutOfRangeException. Index 0 colours empty lines.
	/// </summary>
	public static readonly Color[] CLR_RarityBack = new Color[8]
	{
		new Color(1f, 206f / 255f, 65f / 255f),
		new Color(232f / 255f, 232f / 255f, 232f / 255f),
		new Color(1f, 245f / 255f, 150f / 255f),
		new Color(203f / 255f, 1f, 150f / 255f),
		new Color(133f / 255f, 212f / 255f, 250f / 255f),
		new Color(219f / 255f, 123f / 255f, 253f / 255f),
		new Color(1f, 181f / 255f, 93f / 255f),
		new Color(1f, 117f / 255f, 109f / 255f)
	};

	public static readonly Color[] CLR_RarityFront = new Color[8]
	{
		new Color(1f, 205f / 255f, 243f / 255f),
		new Color(123f / 255f, 123f / 255f, 123f / 255f),
		new Color(215f / 255f, 150f / 255f, 18f / 255f),
		new Color(116f / 255f, 170f / 255f, 14f / 255f),
		new Color(49f / 255f, 110f / 255f, 199f / 255f),
		new Color(124f / 255f, 30f / 255f, 146f / 255f),
		new Color(203f / 255f, 75f / 255f, 9f / 255f),
		new Color(157f / 255f, 29f / 255f, 32f / 255f)
	};

	/// <summary>
	/// Entry 0 is null, so only rarities 1 to 7 have a grade letter.
	/// </summary>
	public static readonly string[] STR_Rarity = new string[8] { null, "D", "C", "B", "A", "S", "SS", "SR" };

	public static readonly Color CLR_WaveProgress = new Color(1f, 1f, 1f);

	public static string AppVersionBuild()
	{
		// Only the first three numbers, separated by dots: "0.1.0".
		return string.Format("{0}.{1}.{2}", MajorVer, MinorVer, DetailVer);
	}

	/// <summary>
	/// The same version numbers followed by SubVer, ServerType and Platform with no separators,
	/// giving "0.1.00ZG".
	/// </summary>
	public static string AppVersion()
	{
		return string.Format("{0}.{1}.{2}{3}{4}{5}", MajorVer, MinorVer, DetailVer, SubVer, ServerType, Platform);
	}

	public static float GetWaitSecond(int num)
	{
		// Four ranges cover every int: up to 1 gives 0.2, 2 to 3 gives 0.15, 4 to 5 gives 0.1, and
		// above 5 gives 0.06. For example, num 4 returns 0.1.
		float result = 1f;
		if (num <= 1)
		{
			result = 0.2f;
		}
		else if (num > 1 && num <= 3)
		{
			result = 0.15f;
		}
		else if (num > 3 && num <= 5)
		{
			result = 0.1f;
		}
		else if (num > 5)
		{
			result = 0.06f;
		}
		return result;
	}

	/// <summary>
	/// Exponentiation by squaring: each set bit of pow multiplies result by the current square. For
	/// IntPow(3, 5), pow 5 (binary 101) sets result to 3 and value to 9; pow 2 skips, and value
	/// becomes 81; pow 1 gives 3 × 81 = 243. pow 0 returns 1. Results past the int range wrap in
	/// the default unchecked context.
	/// </summary>
	public static int IntPow(int value, uint pow)
	{
		int result = 1;
		while (pow != 0)
		{
			if ((pow & 1) == 1)
			{
				result *= value;
			}
			value *= value;
			pow >>= 1;
		}
		return result;
	}
}
