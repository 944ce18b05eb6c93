/*
 * Exercises the game's online and platform pieces: saving and restoring the user through
 * WebManager, the saved-data panel, the world ranking, in-app purchases, Facebook publishing,
 * rewarded ads and analytics events. Each class builds only the components it needs in a World
 * scene, wakes them, steps the engine, and then asserts on labels, the GameState and Improvements
 * singletons, PlayerPrefs, the records held by Service and the logged FlurryAndroid events. Money
 * starts at 250 in these tests, so an unchanged 250 means nothing was paid.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Host;

public class WebSyncTests : World
{
    /// <summary>
    /// Sets the local user, saves it, and steps until the service reports a remote user for this
    /// device. Ask turns the WebManager callback into a value, and OldDataPanelTests reuse this to
    /// have a remote user to restore.
    /// </summary>
    internal static void Keep(string name, int money, int shieldLevel)
    {
        Singleton<GameState>.Instance.UserName = name;
        Singleton<GameState>.Instance.SetMoney(money);
        Singleton<GameState>.Instance.SetLevels(4, 3, 2);
        Singleton<GameState>.Instance.SetPoints(77);
        Singleton<Improvements>.Instance.ShieldLevel = shieldLevel;
        Singleton<WebManager>.Instance.SaveUserData();
        StepUntil(() => Ask<bool>(Singleton<WebManager>.Instance.AsRemoteUserData));
    }

    [Fact]
    public void TheServiceKnowsTheDeviceOnceItsUserIsSaved()
    {
        // Before anything is saved, the service has no user for this device.
        Assert.False(Ask<bool>(Singleton<WebManager>.Instance.AsRemoteUserData));
        Keep("Ada", 900, 2);
        var user = Ask<UserAndroid>(Singleton<WebManager>.Instance.GetRemoteUserData);
        // Remote fields follow the local ones: name, gold, points, then asteroids, mine and
        // volcano levels, then shield level and device id.
        Assert.Equal(new object[] { "Ada", 900, 77, 4, 3, 2, 2, SystemInfo.deviceUniqueIdentifier },
                     new object[] { user.Name, user.Gold, user.Points, user.AsteroidsLevel, user.MineLevel, user.VolcanoLevel, user.ShieldLevel, user.DeviceId });
    }

    [Fact]
    public void PurchasesReachTheService()
    {
        // The price is passed as text, separate from the purchase record.
        Singleton<WebManager>.Instance.SavePurchase(new GooglePurchase { orderId = "A1", productId = "coins500" }, "0.99");
        // The purchase reaches the service asynchronously, so the test steps until one record
        // arrives.
        StepUntil(() => Service.Purchases.Count == 1);
        Assert.Equal("coins500", (string)Service.Purchases[0]["ProductId"]);
    }
}

public class OldDataPanelTests : World
{
    private readonly OldDataPanel panel;
    private readonly Tapable below;

    public OldDataPanelTests() : base("MainMenu")
    {
        below = new GameObject("MainMenu", typeof(Tapable)).GetComponent<Tapable>();
        // Fill builds the panel's child objects; ErrorLabel then gets the UILabel that the panel
        // writes its error text to.
        panel = Fill(Make<OldDataPanel>());
        panel.ErrorLabel.AddComponent<UILabel>();
        // The Tapable under the panel is what the Tapado assertions watch.
        panel.TapablePanel = below;
        Wake(panel);
        Engine.Step(0.02f);
    }

    [Fact]
    public void NoKeepsTheLocalData()
    {
        // The panel starts hidden, with its error label already reading Error.
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal("Error", panel.ErrorLabel.GetComponent<UILabel>().text);
        panel.ShowOldDataPanel();
        // Tapado is set on the panel below while this one is shown, and cleared again by No.
        Assert.True(below.Tapado);
        Assert.Equal(new[] { "Saved data was found", "Yes", "No" }, new[] { panel.DataDetected1.text, panel.YesLabel.text, panel.NoLabel.text });
        Assert.False(panel.Loader.activeSelf);
        panel.NoClick();
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(below.Tapado);
        // After No, the local user still ends up saved on the service.
        StepUntil(() => Ask<bool>(Singleton<WebManager>.Instance.AsRemoteUserData));
    }

    [Fact]
    public void YesRestoresTheRemoteUser()
    {
        // A remote user with 900 gold and shield 2 is saved, then local state is lowered, so a
        // successful restore shows in every value.
        WebSyncTests.Keep("Ada", 900, 2);
        Singleton<GameState>.Instance.SetLevels(1, 0, 0);
        Singleton<GameState>.Instance.SetMoney(5);
        Singleton<Improvements>.Instance.ShieldLevel = 0;
        panel.ShowOldDataPanel();
        panel.YesClick();
        // While the fetch runs, the loader is shown and the Yes choice is hidden.
        Assert.True(panel.Loader.activeSelf);
        Assert.False(panel.YesLabel.gameObject.activeSelf);
        StepUntil(() => !panel.gameObject.activeSelf);
        Assert.False(below.Tapado);
        // The values are read after the scene is reset, so the restore must outlast the loaded
        // scene.
        Engine.Reset("MainMenu");
        Assert.Equal(new[] { 900, 77, 4, 3, 2, 2 }, new[] { Singleton<GameState>.Instance.Money, Singleton<GameState>.Instance.Points,
            Singleton<GameState>.Instance.AsteroidsLevel, Singleton<GameState>.Instance.MineLevel, Singleton<GameState>.Instance.VolcanoLevel,
            Singleton<Improvements>.Instance.ShieldLevel });
        Assert.Equal("Ada", Singleton<GameState>.Instance.UserName);
    }

    [Fact]
    public void AFailedFetchShowsTheErrorThenOffersTheChoiceAgain()
    {
        // No user was saved here, so the fetch has nothing to return and fails.
        panel.ShowOldDataPanel();
        panel.YesClick();
        StepUntil(() => panel.ErrorLabel.activeSelf);
        Assert.False(panel.Loader.activeSelf || panel.YesLabel.gameObject.activeSelf);
        // About two seconds after the error, the panel offers Yes and No again, and money stays at
        // 250.
        Engine.Run(2.1f);
        Assert.False(panel.ErrorLabel.activeSelf);
        Assert.True(panel.YesLabel.gameObject.activeSelf && panel.NoLabel.gameObject.activeSelf && panel.gameObject.activeSelf);
        Assert.Equal(250, Singleton<GameState>.Instance.Money);
    }
}

public class RankingTests : World
{
    public RankingTests() : base("Ranking") { }

    /// <summary>
    /// Posts a player straight to the service's AddUser endpoint; .Result blocks until the reply,
    /// and EnsureSuccessStatusCode throws on a non-success status.
    /// </summary>
    private static void OtherPlayer(string device, string name, int points)
    {
        var body = "{\"DeviceId\":\"" + device + "\",\"Name\":\"" + name + "\",\"Points\":" + points + "}";
        using (var client = new HttpClient())
        {
            client.PostAsync(Service.Url + "/AddUser", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        }
    }

    private static Ranking Open()
    {
        // ErrorLabel gets its UILabel before Wake, because Wake is what starts the ranking
        // request.
        var ranking = Fill(Make<Ranking>());
        ranking.ErrorLabel.AddComponent<UILabel>();
        Wake(ranking);
        Engine.Step(0.02f);
        return ranking;
    }

    [Fact]
    public void TheRankingShowsTheTopPlayersAndWhereYouStand()
    {
        // Eleven other players score 100 to 1100. With 450 points, seven players are ahead (500 to
        // 1100), so the local user is shown at 8th.
        for (var i = 1; i <= 11; i++) OtherPlayer("device" + i, "Player" + i, i * 100);
        Singleton<GameState>.Instance.UserName = "Ada";
        Singleton<GameState>.Instance.SetPoints(450);
        Singleton<WebManager>.Instance.SaveUserData();
        StepUntil(() => Ask<bool>(Singleton<WebManager>.Instance.AsRemoteUserData));
        var ranking = Open();
        // The loader shows until the answer arrives, and then the panel replaces it.
        Assert.True(ranking.Loader.activeSelf);
        Assert.False(ranking.RankingPanel.activeSelf);
        StepUntil(() => ranking.RankingPanel.activeSelf);
        Assert.False(ranking.Loader.activeSelf);
        Assert.Equal(new[] { "Player11", "Player10", "Player9" }, ranking.NameLabels.Take(3).Select(l => l.text));
        Assert.Equal("1100", ranking.PointLabels[0].text);
        Assert.Equal(new[] { "Ada", "450", "8.", "You", "World ranking" },
                     new[] { ranking.YouNameLabel.text, ranking.YouPointsLabel.text, ranking.YouPositionLabel.text, ranking.YouLabel.text, ranking.TitleLabel.text });
        ranking.FullRankingClick();
        // The full ranking opens exactly one URL.
        Assert.Single(Engine.OpenedUrls);
        ranking.MainMenuClick();
        // Within 0.4 s of the main menu click, MainMenu is the loaded level.
        Engine.Run(0.4f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void AnAnswerWithoutARankingShowsTheError()
    {
        var ranking = Open();
        // No user was saved, so the answer holds no ranking, and the loader gives way to the
        // error.
        StepUntil(() => !ranking.Loader.activeSelf);
        Assert.True(ranking.ErrorLabel.activeSelf);
        Assert.False(ranking.RankingPanel.activeSelf);
        Assert.Equal("Error", ranking.ErrorLabel.GetComponent<UILabel>().text);
    }
}

public class PurchaseTests : World
{
    private readonly PurchaseBlock block;

    public PurchaseTests() : base("Hangar")
    {
        block = Fill(Make<PurchaseBlock>());
        // Two TweenPosition components are added before Wake, alongside the buy button and the
        // money tween.
        block.gameObject.AddComponent<TweenPosition>();
        block.gameObject.AddComponent<TweenPosition>();
        block.BuyButton = new GameObject("Buy", typeof(UIButton)).GetComponent<UIButton>();
        block.GameMonewTweenAlpha = new GameObject("Money", typeof(TweenAlpha)).GetComponent<TweenAlpha>();
        Wake(block);
        Engine.Step(0.02f);
    }

    private void Show(string id, int amount)
    {
        // The price arrives padded with spaces; the label shows it trimmed.
        block.SetProductData(new Product { Id = id, Name = id, Ammount = amount, Price = " 0,99 € " });
    }

    [Fact]
    public void TheProductIsShownAndAnUnpaidPurchaseAddsNothing()
    {
        // The buy button is hidden until a product is set.
        Assert.False(block.BuyButton.gameObject.activeSelf);
        Show("coins500", 500);
        Assert.True(block.BuyButton.gameObject.activeSelf && block.PriceLabel.gameObject.activeSelf);
        Assert.Equal(new[] { "500 coins", "for your ship", "0,99 €" }, new[] { block.AmmountLabel1.text, block.AmmountLabel2.text, block.PriceLabel.text });
        // Without a paid answer, money stays 250, a PurchaseGoldError event records the product
        // name, and nothing is sent.
        block.BuyButtonClick();
        Assert.Equal(250, Singleton<GameState>.Instance.Money);
        Assert.Contains(FlurryAndroid.Events, e => e.Key == "PurchaseGoldError" && e.Value["Name"] == "coins500");
        Assert.Empty(Service.Purchases);
    }

    [Fact]
    public void APaidPurchaseAddsTheGoldSavesSendsAndConsumesIt()
    {
        Show("coins500", 500);
        // Makes the next purchase answer come back as paid.
        GoogleIAB.AnswerPaidInTests(true);
        block.BuyButtonClick();
        // 250 + 500 = 750, saved under the Money key in PlayerPrefs.
        Assert.Equal(750, PlayerPrefs.GetInt("Money"));
        Assert.Contains(FlurryAndroid.Events, e => e.Key == "PurchaseGoldSucess");
        Assert.DoesNotContain(FlurryAndroid.Events, e => e.Key == "ConsumeProductError");
        // The purchase record and the new gold both reach the service, the record asynchronously.
        StepUntil(() => Service.Purchases.Count == 1);
        Assert.Equal("0,99 €", ((string)Service.Purchases[0]["Price"]).Trim());
        Assert.Equal(750, Ask<UserAndroid>(Singleton<WebManager>.Instance.GetRemoteUserData).Gold);
    }

    [Fact]
    public void ThePremiumProductDoublesThePoints()
    {
        // The premium product carries an amount of 0, and its label reads Double points instead of
        // a coin count.
        Show(ConstValues.Premium, 0);
        Assert.Equal("Double points", block.AmmountLabel1.text);
        GoogleIAB.AnswerPaidInTests(true);
        block.BuyButtonClick();
        // Buying it turns DoublePoints on, stores 1 in PlayerPrefs, shows the purchased sprite,
        // hides the buy button and leaves money at 250.
        Assert.True(Singleton<Improvements>.Instance.DoublePoints);
        Assert.Equal(1, PlayerPrefs.GetInt("DoublePoints"));
        Assert.True(block.PurchasedSprite.activeSelf);
        Assert.False(block.BuyButton.gameObject.activeSelf);
        Assert.Equal(250, Singleton<GameState>.Instance.Money);
    }
}

public class FacebookTests : LevelMenus
{
    public FacebookTests()
    {
        Singleton<GameState>.Instance.UserName = "Ada";
        // ShowHangarHelp is set to 1 before the level ends.
        Singleton<GameState>.Instance.SetLevels(3, 0, 0);
        PlayerPrefs.SetInt("ShowHangarHelp", 1);
        // With no enemies counted, RemoveEnemy leaves none, and 3.2 s of running brings up the Win
        // screen the tests use.
        Scene.InitializeEnemies(0);
        Scene.RemoveEnemy();
        Engine.Run(3.2f);
    }

    [Fact]
    public void PublishingPaysTheLevelsRewardAndCountsItUp()
    {
        // The reward label shows 90 before publishing.
        Assert.Equal("90", Win.FacebookPresentLabel.text);
        Win.PublishFacebookClick();
        Assert.False(Win.FacebookButton.activeSelf || Win.FacebookLoader.activeSelf);
        Assert.Equal("Success", Win.FacebookResultLabel.text);
        Assert.Equal(Color.green, Win.FacebookResultLabel.color);
        // A successful publish pays the 90 into the scene's money at once.
        Assert.Equal(90, Scene.OnlySceneMoney);
        Engine.Run(16);
        // After the win screen has run on, the total reads 340, the starting 250 plus the 90
        // reward.
        Assert.Equal("340", Win.TotalMoneyLabel.text);
        Assert.Contains(FlurryAndroid.Events, e => e.Key == "FacebookResult" && e.Value.ContainsKey("Success"));
    }

    [Fact]
    public void AnErrorShowsItAndBringsTheButtonBack()
    {
        // The next publish fails with this message.
        Facebook.instance.nextError = "Not signed in";
        Win.PublishFacebookClick();
        Assert.Equal("Error", Win.FacebookResultLabel.text);
        Assert.Equal(Color.red, Win.FacebookResultLabel.color);
        Assert.Equal(0, Scene.OnlySceneMoney);
        // About two seconds after the error, the button returns and the result label hides, and
        // the error text is logged in the FacebookResult event.
        Engine.Run(2.1f);
        Assert.True(Win.FacebookButton.activeSelf);
        Assert.False(Win.FacebookResultLabel.gameObject.activeSelf);
        Assert.Contains(FlurryAndroid.Events, e => e.Key == "FacebookResult" && e.Value["Error"] == "Not signed in");
    }
}

public class RewardedAdTests : World
{
    private UnityAdsShow ads;

    public RewardedAdTests() : base("MainMenu") { }

    private void Open()
    {
        // The loading component needs its AndroidGameId before Wake; the show component gets a
        // plain object as its button.
        var loading = Make<UnityAdsLoading>();
        loading.AndroidGameId = "12345";
        ads = Make<UnityAdsShow>();
        ads.UnityAdsButton = new GameObject("AdsButton");
        Wake(loading, ads);
        Engine.Step(0.02f);
    }

    [Fact]
    public void AWatchedAdPays250CoinsInFiveSteps()
    {
        Open();
        // Both ad providers start ready, so the button shows right away.
        Assert.True(Advertisement.isReady());
        Assert.True(ads.UnityAdsButton.activeSelf);
        // Time scale stays 1, and the button hides during the ad.
        ads.AdsButtonClick();
        Assert.Equal(1, Time.timeScale);
        Assert.False(ads.UnityAdsButton.activeSelf);
        Engine.Run(1.05f);
        // Money rises in 50-coin steps: 300 after about one second, and 500 after 2.45 s, with
        // five CoinSound clips.
        Assert.Equal(300, Singleton<GameState>.Instance.Money);
        Engine.Run(1.4f);
        Assert.Equal(500, PlayerPrefs.GetInt("Money"));
        Assert.Equal(5, Engine.ClipsPlayed.Count(c => c == "CoinSound"));
        // The new money is then saved to the service, and the button returns about two seconds
        // later.
        StepUntil(() => Ask<bool>(Singleton<WebManager>.Instance.AsRemoteUserData));
        Engine.Run(2.2f);
        Assert.True(ads.UnityAdsButton.activeSelf);
    }

    [Fact]
    public void TheButtonWaitsForAnAdAndUnityAdsPaysOnlyWhenFinished()
    {
        // With both providers unavailable, the button stays hidden until Advertisement reports
        // ready.
        AdColony.Available = Advertisement.Ready = false;
        Open();
        Assert.False(ads.UnityAdsButton.activeSelf);
        Advertisement.Ready = true;
        Engine.Run(0.3f);
        Assert.True(ads.UnityAdsButton.activeSelf);
        // Skipped and Failed outcomes pay nothing; only Finished pays the 250.
        Advertisement.Outcome = ShowResult.Skipped;
        ads.AdsButtonClick();
        Advertisement.Outcome = ShowResult.Failed;
        ads.AdsButtonClick();
        Engine.Run(3);
        Assert.Equal(250, Singleton<GameState>.Instance.Money);
        Advertisement.Outcome = ShowResult.Finished;
        ads.AdsButtonClick();
        Engine.Run(3);
        Assert.Equal(500, Singleton<GameState>.Instance.Money);
    }

    [Fact]
    public void AnAdColonyAdThatIsNotWatchedPaysNothing()
    {
        // An AdColony ad that reports not watched pays nothing, and the button shows again.
        AdColony.Watched = false;
        Open();
        ads.AdsButtonClick();
        Engine.Run(3);
        Assert.Equal(250, Singleton<GameState>.Instance.Money);
        Assert.True(ads.UnityAdsButton.activeSelf);
    }
}

public class AnalyticsTests : World
{
    [Fact]
    public void TheSessionStartsWithTheDeviceAndEachEventCarriesItsParameters()
    {
        // Events are logged in call order, each with its own parameter keys.
        Singleton<Flurry>.Instance.AddPurchaseImprovementEvent(ImprovementNames.ShieldLevel, "2");
        Singleton<Flurry>.Instance.AddConsumeProductErrorEvent("coins500", "Item not owned");
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, FlurryAndroid.UserId);
        Assert.Equal("YOUR_FLURRY_API_KEY", FlurryAndroid.Sessions.Last());
        Assert.Equal(new[] { "PurchaseImprovement", "ConsumeProductError" }, FlurryAndroid.Events.Select(e => e.Key));
        Assert.Equal("2", FlurryAndroid.Events[0].Value["ShieldLevel"]);
        // The consume error carries Name, Date and Error, in that order.
        Assert.Equal(new[] { "Name", "Date", "Error" }, FlurryAndroid.Events[1].Value.Keys);
    }
}
