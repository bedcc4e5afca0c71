/*
 * Tests of DataHandler's play data: saving, a fresh init and a load bring back the stage, goods
 * and records. Goods added against the local store add up, while goods added against a server
 * currency take the server's count. Localized texts follow the language, and a save object
 * survives AsteriskCode's JSON round trip. xUnit builds a new instance for each test, so the
 * constructor resets play data and no test sees another's goods or records.
 */
using System.Numerics;
using System.Text;
using IVDataFormat;
using Xunit;

/// <summary>
/// The player's data, its local save and the protocol's encoding.
/// </summary>
public class DataTests : TestBase
{
    public DataTests()
    {
        DataHandler.InitPlayData();
    }

    [Fact]
    public void LocalSaveRestoresThePlayersData()
    {
        // Chapter 1, stage 5 reads back as curStage 105, the value the assertions check after the
        // load.
        DataHandler.GoToStage(1, 5);
        DataHandler.AddGoods(new[] { new nGoods { propertyType = (int)eItemType.Credit, propertyId = 1, propertyCount = 250 } }, DataHandler.Goods, false);
        DataHandler.AddRecord(eCondition.MonsterCnt, 3);
        DataHandler.SaveData();

        // The reinit between save and load shows that the values come from the saved data, because
        // a fresh init puts the player back on 101.
        DataHandler.InitPlayData();
        Assert.Equal(101, DataHandler.PlayData.curStage);
        DataHandler.LoadData();
        Assert.Equal(105, DataHandler.PlayData.curStage);
        Assert.Equal(105, DataHandler.GetMaxStage());
        Assert.Equal(new BigInteger(250), DataHandler.GetGoods(1));
        Assert.Equal(3, DataHandler.GetTotalRecord().monsterKill);
    }

    [Fact]
    public void GoodsAddUpLocallyAndTakeTheServersCount()
    {
        var gold = new nGoods { propertyType = (int)eItemType.Credit, propertyId = 1, propertyCount = 100 };
        DataHandler.AddGoods(new[] { gold }, DataHandler.Goods, false);
        DataHandler.AddGoods(new[] { gold }, DataHandler.Goods, false);
        Assert.Equal(new BigInteger(200), DataHandler.GetGoods(1));
        Assert.True(DataHandler.IsNeedDataSave);

        // With a server currency passed in place of DataHandler.Goods, the local count becomes the
        // server's 1000 instead of adding another 100.
        var sv = new nPlayCurrency();
        sv.goods[1] = 1000;
        DataHandler.AddGoods(new[] { gold }, sv, false);
        Assert.Equal(new BigInteger(1000), DataHandler.GetGoods(1));
    }

    [Fact]
    public void TextsFollowTheLanguageAndAMissingKeyShowsItself()
    {
        LocalizationText.SetLanguage("KO");
        string ko = LocalizationText.GetText("all_ok");
        LocalizationText.SetLanguage("EN");
        Assert.Equal("EN", LocalizationText.GetLanguage());
        Assert.NotEqual(ko, LocalizationText.GetText("all_ok"));
        Assert.Equal("no_such_key", LocalizationText.GetText("no_such_key"));
    }

    [Fact]
    public void SaveDataRoundTripsThroughTheProtocolsEncoding()
    {
        var data = new nSaveData { playCurrency = new nPlayCurrency(), playUser = DataHandler.PlayData };
        // A value far beyond the range of long checks that BigInteger goods pass through the JSON
        // round trip without loss.
        data.playCurrency.goods[11] = BigInteger.Parse("123456789012345678901234567890");
        string json = Encoding.UTF8.GetString(AsteriskCode.EncodeJson(data));
        var back = (nSaveData)AsteriskCode.DecodeJson(json, typeof(nSaveData));
        Assert.Equal(data.playCurrency.goods[11], back.playCurrency.goods[11]);
        Assert.Equal(DataHandler.PlayData.petPresets.Length, back.playUser.petPresets.Length);
        // An empty JSON string decodes to null rather than throwing.
        Assert.Null(AsteriskCode.DecodeJson("", typeof(nSaveData)));
    }
}
