// Job 1, the start: from the splash through Preloader's states to GameEngine.StartGame and the city with
// its HUD, against the server stand-in; and the start's rules the city's data rests on.
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Xunit;

[Collection(GameCollection.Name)]
public class StartTests
{
    readonly GameFixture game;

    public StartTests(GameFixture game)
    {
        this.game = game;
    }

    [Fact]
    public void TheStartSignsInAndOpensTheCityWithTheHud()
    {
        Assert.True(GameFixture.InCity());
        // The login carried the SDK's sign-in; the player's state it answered is the one shown.
        Assert.NotEmpty((string)game.Received("call init")[0]["token_37"]);
        Assert.Equal("Player10001", PlayerData.inst.userData.userName);

        PublicHUD hud = UnityEngine.Object.FindObjectOfType<PublicHUD>();
        Assert.True(hud.mCityPart.activeInHierarchy);
        // The map's parts show on the map only: the home marker, the map's coordinate and kingdom, its spinner.
        Assert.DoesNotContain(new[] { hud.CityLocationMarker.gameObject, hud.mKingdomCoordinate.gameObject, hud.mKingdomName.gameObject, hud.KingdomSpin },
            part => part.activeInHierarchy);
        Assert.Equal(Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString()), hud.mGoldValue.text);
        Assert.Equal("50K", hud.mFood.mResourceValue.text);
        Assert.NotNull(game.Find("/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/stronghold"));
        // The dragon knight's mini talent bar, its slot's template and its skill's detail start hidden.
        UnityEngine.Transform talents = hud.talentMiniDlg.transform;
        Assert.All(new[] { talents, talents.Find("miniSlotOrg"), talents.Find("detailDlg") }, part => Assert.False(part.gameObject.activeSelf));
        // The Christmas log-ins the server tells of running: their entry shows on the HUD and its tap opens their days;
        // day 1's claim goes, and its row shows it collected (its small chest held).
        const string Days = "/UIManager/ui2DCamera/SuperLoginChristmasEvePopup(Clone)";
        Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/entries/SuperLoginChristmasEntrance"));
        Assert.True(game.RunUntil(() => game.Find(Days + "/grid/itemPrefab(Clone)/claim") != null, 60), game.Screen());
        Assert.Equal(1, (int)game.RunUntilReceived("Activity:receiveSuperLoginReward", () => Assert.True(game.Click(Days + "/grid/itemPrefab(Clone)/claim")))["day"]);
        Assert.True(game.RunUntil(() => game.RowWhere(Days + "/grid", "state", "id_uppercase_collected") != null, 60), game.Screen(Days));
        Assert.Equal(1, DB.DBManager.inst.DB_Item.GetQuantity(4010));
        Assert.True(game.Click(Days + "/OnCloseButtonPressed"));
        Assert.True(game.RunUntil(() => game.Find(Days) == null, 60));
    }

    [Fact]
    public void TheConfigFilesFetchedAtTheStartFillTheirTables()
    {
        // buildings.json row "3002": stronghold level 2 costs 400 food and builds in 40 seconds.
        BuildingInfo info = ConfigManager.inst.DB_Building.GetData("stronghold", 2);
        Assert.Equal("stronghold_2", info.ID);
        Assert.Equal(3002, info.internalId);
        Assert.Equal(400, info.Food);
        Assert.Equal(40, info.Build_Time);
    }

    [Fact]
    public void AnEncryptedRequestAndItsGzippedReplyRoundTrip()
    {
        // The manifest switched encryption on: a commit goes out and comes back as AES-128-CBC with zero key and IV.
        Assert.True(Encryptor.IsOpen);
        var info = new LoaderInfo { Type = 1, PostData = new Hashtable { { "class", "call" }, { "method", "commit" } } };
        using (Aes aes = Aes.Create())
        {
            aes.Key = new byte[16];
            string sent = Encoding.UTF8.GetString(aes.DecryptCbc(Encryptor.LoaderEncode(info), new byte[16]));
            Assert.Equal(Utils.Object2Json(info.PostData), sent);

            var zipped = new MemoryStream();
            using (var gz = new GZipStream(zipped, CompressionMode.Compress))
                gz.Write(Encoding.UTF8.GetBytes("{\"ok\":1,\"payload\":{\"name\":\"城堡\",\"level\":2}}"));
            info.ResData = aes.EncryptCbc(zipped.ToArray(), new byte[16]);
        }
        var payload = (Hashtable)((Hashtable)Utils.Json2Object(Encryptor.LoaderDecode(info), true))["payload"];
        Assert.Equal("城堡", payload["name"]);
        Assert.Equal("2", payload["level"].ToString());
    }
}
