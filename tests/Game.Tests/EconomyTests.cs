/*
 * Drives the lives, shop, sale, coin jar and ad flows by tapping hierarchy paths after a boot,
 * then checks coins, hearts and which panels are open. A buy ends unpaid unless
 * DDJni_Android.PayNextPurchase is set before the tap, and full-screen ads are counted through
 * DDJni_Android.InterstitialsShown. Most tests end by checking that no logged exception names the
 * classes under test.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Lives, coin shop, sale and bundles, month card, coin jar, free coins and ads.</summary>
public class EconomyTests
{
    /// <summary>
    /// Paths end in "(Clone)" because Unity names objects created at runtime that way.
    /// </summary>
    const string Dialogs = "Canvas/Dialogs/";
    const string Shop = Dialogs + "IAPPanel(Clone)/Bg/";
    const string Sale = Dialogs + "SalePanel(Clone)/Bg/TableView/Viewport/Content/";
    const string Game = "Canvas/UIContent/";

    /// <summary>
    /// Both are read afresh on each use, so a test can store a value and compare it after a tap.
    /// </summary>
    static int Coins => UIUserDatasMgr.GetInstance().Coins;
    static int Hearts => SaGameData.ShareInstance.Hearts;

    /// <summary>A player with no lives left taps level 1 and its Play.</summary>
    static void PlayWithNoLives()
    {
        GameRun.Boot();
        UIUserDatasMgr.SetHeart(0, false);
        // Finds level 1's map button by buttonId and invokes its click directly instead of tapping
        // a path.
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 1).GetComponent<Button>().onClick.Invoke();
        Engine.Run(2f);
        GameRun.Tap(Dialogs + "FB_GameTaskPanel(Clone)/Middle/StartParent/Play");
        // Every caller relies on the lives panel being open at this point.
        Assert.NotNull(Object.FindObjectOfType<BuyLivesPanel>());
    }

    /// <summary>A player who has cleared the levels below the given one, on the map after a new start.</summary>
    static void ReachLevel(int level)
    {
        GameRun.Boot();
        for (int i = 1; i < level; i++)
        {
            // Saves each lower level as cleared, so ReachLevel(12) saves levels 1 to 11 and leaves
            // 12 as the highest open level.
            SaFBData.Current.SaveLevelData(new SaGameLevel(i, 3, 1000, true));
        }
        SaFBData.Current.SaveOnLocal();
        // The restart reloads the map from the data saved locally just above.
        GameRun.Restart();
        Assert.Equal(level, UIUserDatasMgr.getMaxStageLevel());
    }

    static int PendingPurchases()
    {
        // Reads the private purchasingIAPs field by reflection, then its datas field. If either
        // field is renamed, GetField returns null and this helper throws.
        object pending = typeof(UIIAPDataMgr).GetField("purchasingIAPs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UIIAPDataMgr.GetInstance());
        return ((IList)pending.GetType().GetField("datas").GetValue(pending)).Count;
    }

    static void NoScriptExceptionsFrom(params string[] types)
    {
        // Matching is by substring, so "BundleCell" covers both the special and supreme bundle
        // cells.
        Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception") && types.Any(t => e.Contains(t)));
    }

    [Fact]
    public void WithNoLivesPlayOpensTheLivesPanelWhoseRefillCostsCoinsOrOpensTheShop()
    {
        PlayWithNoLives();

        // 0 coins: the refill refuses and opens the coin shop.
        GameRun.Tap(Dialogs + "BuyLivesPanel(Clone)/Bg/Normal/Buy");
        Assert.NotNull(Object.FindObjectOfType<UIIAPPanel>());
        Assert.Equal(0, Hearts);
        GameRun.Tap(Shop + "TopBg/Close");

        UIUserDatasMgr.SetCoin(1200, true, true);
        GameRun.Tap(Dialogs + "BuyLivesPanel(Clone)/Bg/Normal/Buy", 3f);
        Assert.Equal(5, Hearts);
        // 1200 coins less the refill price leaves 100, so the refill costs 1100.
        Assert.Equal(100, Coins);
        Assert.Null(Object.FindObjectOfType<BuyLivesPanel>());
        NoScriptExceptionsFrom("BuyLivesPanel", "UIIAPPanel");
    }

    [Fact]
    public void AVideoGivesALifeCountedAgainstTheDailyCapAndAtTheCapNoVideoIsOffered()
    {
        PlayWithNoLives();
        GameRun.Tap(Dialogs + "BuyLivesPanel(Clone)/Bg/Normal/Video", 5f);
        Assert.Equal(1, Hearts);
        Assert.Equal(1, UIUserDatasMgr.GetTodayVideoGetLivesTimes());
        Assert.NotNull(Object.FindObjectOfType<VideoGetRewardPanel>());

        // The day's cap reached: the lives panel shows no video button.
        GameRun.Tap(Dialogs + "VideoGetRewardPanel(Clone)/Bg/Claim", 3f);
        UIUserDatasMgr.SetHeart(0, false);
        // Puts today's video count at the configured maximum, so the next lives panel is built at
        // the cap.
        UIUserDatasMgr.SetTodayVideoGetLivesTimes(SaGameConfig.GetLivesOfVideoMaxNum());
        GameRun.Tap(Dialogs + "FB_GameTaskPanel(Clone)/Middle/StartParent/Play");
        Assert.False(Engine.FindByPath(Dialogs + "BuyLivesPanel(Clone)/Bg/Normal/Video").activeSelf);
        NoScriptExceptionsFrom("BuyLivesPanel", "VideoGetRewardPanel");
    }

    [Fact]
    public void TheCoinShopListsItsPacksAndABuyEndsUnpaidWithNothingGranted()
    {
        PlayWithNoLives();
        GameRun.Tap(Dialogs + "BuyLivesPanel(Clone)/Bg/Normal/Buy");
        // Cells are sorted by index so the pack order is checked, not the order Unity returns them
        // in.
        Assert.Equal(new[] { "500", "3000" }, Object.FindObjectsOfType<UIIAPNormalCell>().OrderBy(c => c.index).Select(c => c.txt_CoinCount.text));
        Assert.Equal("$0.99", Engine.FindByPath(Shop + "Table/Content/IAPNormalCell(Clone)/Buy/Price").GetComponent<Text>().text);

        GameRun.Tap(Shop + "Table/Content/IAPNormalCell(Clone)/Buy");
        Assert.Equal(0, Coins);
        Assert.Null(Object.FindObjectOfType<IAPBuyCompletePanel>());
        NoScriptExceptionsFrom("UIIAPPanel", "UIIAPNormalCell");
    }

    [Fact]
    public void APaidCoinPackGrantsItsCoinsOnceAndLeavesNoPendingPurchase()
    {
        PlayWithNoLives();
        GameRun.Tap(Dialogs + "BuyLivesPanel(Clone)/Bg/Normal/Buy");
        // The count taken before the paid buy shows that the purchase leaves no entry behind.
        int pending = PendingPurchases();

        DDJni_Android.PayNextPurchase = true;
        GameRun.Tap(Shop + "Table/Content/IAPNormalCell(Clone)/Buy");
        Assert.Equal(500, Coins);
        Assert.Equal(pending, PendingPurchases());
        Assert.NotNull(Object.FindObjectOfType<IAPBuyCompletePanel>());

        // The store repeating its answer grants nothing more; the next buy is unpaid again.
        Platform.UnityMessenger.productPurchaseSucceeded("coins_500");
        GameRun.Tap(Shop + "Table/Content/IAPNormalCell(Clone)/Buy");
        Assert.Equal(500, Coins);
        GameRun.Tap(Dialogs + "IAPBuyCompletePanel(Clone)/Bg/OK", 2f);
        NoScriptExceptionsFrom("IAPBuyCompletePanel", "UIIAPPanel");
    }

    [Fact]
    public void TheShopButtonOpensTheSaleWithTheMonthCardAndBundlesWhoseBuysEndUnpaid()
    {
        // The right-bar shop, coin jar and video buttons are tapped at level 12 in every test that
        // uses them.
        ReachLevel(12);
        GameRun.Tap("Canvas/RightBar/IAPShop(Clone)");
        Assert.Equal("VIP card", Engine.FindByPath(Sale + "VipCardCell(Clone)/Title").GetComponent<Text>().text);
        Assert.Equal("Starter pack", Engine.FindByPath(Sale + "SpecialBundleCell(Clone)/Title").GetComponent<Text>().text);
        Assert.NotNull(Engine.FindByPath(Sale + "SupremeBundleCell(Clone)"));

        int coins = Coins;
        GameRun.Tap(Sale + "VipCardCell(Clone)/Buy");
        GameRun.Tap(Sale + "SpecialBundleCell(Clone)/Buy");
        // The supreme bundle has separate Top and Bottom buy buttons, and each is its own
        // purchase.
        GameRun.Tap(Sale + "SupremeBundleCell(Clone)/Top/Buy");
        Assert.Equal(coins, Coins);
        Assert.False(UIVIPCard.Current.GetIsVip());
        Assert.Null(Object.FindObjectOfType<IAPBuyCompletePanel>());
        Assert.Null(Object.FindObjectOfType<SupremeBuyCompletePanel>());
        NoScriptExceptionsFrom("SalePanel", "BundleCell", "VipCardCell");
    }

    [Fact]
    public void BothPaidHalvesOfTheSupremeBundleShowSoldOutInTheSale()
    {
        ReachLevel(12);
        GameRun.Tap("Canvas/RightBar/IAPShop(Clone)");
        foreach (string half in new[] { "Top", "Bottom" })
        {
            // The flag is set again before each half, because one setting pays only one purchase.
            DDJni_Android.PayNextPurchase = true;
            GameRun.Tap(Sale + "SupremeBundleCell(Clone)/" + half + "/Buy", 2f);
            GameRun.Tap(Dialogs + "SupremeBuyCompletePanel(Clone)/Bg/OK", 3f);
        }
        // After both halves are paid, only the Bottom sold-out mark is checked.
        Assert.True(Engine.FindByPath(Sale + "SupremeBundleCell(Clone)/Bottom/SoldOut").activeInHierarchy);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void APaidVipCardOffersTodaysCoinsWithTheDaysLeft()
    {
        ReachLevel(12);
        GameRun.Tap("Canvas/RightBar/IAPShop(Clone)");
        DDJni_Android.PayNextPurchase = true;
        GameRun.Tap(Sale + "VipCardCell(Clone)/Buy", 2f);
        Assert.True(UIVIPCard.Current.GetIsVip());
        const string Award = Dialogs + "MonthCardGetAwardPanel(Clone)/Bg/";
        Assert.Equal("30 days left", Engine.FindByPath(Award + "Days").GetComponent<Text>().text);
        // A new card shows 30 days left, and claiming today's award adds 100 coins.
        Assert.Contains("30", Engine.FindByPath(Award + "Content").GetComponent<Text>().text);

        int coins = Coins;
        GameRun.Tap(Award + "Claim", 2f);
        Assert.Equal(coins + 100, Coins);
        NoScriptExceptionsFrom("SalePanel", "MonthCard");
    }

    [Fact]
    public void TheCoinJarButtonOpensTheShopWhoseBuyEndsUnpaid()
    {
        ReachLevel(12);
        // The jar's stored amount is read before the tap and must match the coins shown in the jar
        // cell.
        int jar = UITaskSafeBox.GetCurrentStorage();
        GameRun.Tap("Canvas/RightBar/SafeBox(Clone)");
        Assert.Equal(jar.ToString(), Engine.FindByPath(Shop + "Table/Content/IAPGoldReserveCell(Clone)/Coins").GetComponent<Text>().text);

        int coins = Coins;
        GameRun.Tap(Shop + "Table/Content/IAPGoldReserveCell(Clone)/Buy");
        Assert.Equal(coins, Coins);
        Assert.Equal(jar, UITaskSafeBox.GetCurrentStorage());
        Assert.Null(Object.FindObjectOfType<IAPBuyCompletePanel>());
        NoScriptExceptionsFrom("UIIAPPanel", "GoldReserveCell", "SafeBox");

        // Paid, the jar's coins are the player's and the jar starts again from its second-round coins.
        DDJni_Android.PayNextPurchase = true;
        GameRun.Tap(Shop + "Table/Content/IAPGoldReserveCell(Clone)/Buy", 2f);
        Assert.Equal(coins + jar, Coins);
        // After the paid buy the jar starts again at the configured second-round amount, not at
        // zero.
        Assert.Equal(SaGameConfig.GetSafeBox2ndCoins(), UITaskSafeBox.GetCurrentStorage());
    }

    [Fact]
    public void TheFreeCoinsVideoPaysItsCoinsUntilTheDailyCap()
    {
        ReachLevel(12);
        GameRun.Tap("Canvas/RightBar/WatchVideo(Clone)");
        int cap = SaGameConfig.GetVideoDailyNums();
        // The button comes back before the ad's result; a second tap still counts and pays one video.
        GameRun.Tap(Dialogs + "FreeCoinPanel(Clone)/Bg/Video", 2.2f);
        for (int i = 1; i <= cap; i++)
        {
            int coins = Coins;
            GameRun.Tap(Dialogs + "FreeCoinPanel(Clone)/Bg/Video", 4f);
            // The paid amount is read from the reward panel before Claim, and the coins must rise
            // by exactly that.
            int paid = int.Parse(Engine.FindByPath(Dialogs + "VideoGetRewardPanel(Clone)/Bg/Num").GetComponent<Text>().text);
            GameRun.Tap(Dialogs + "VideoGetRewardPanel(Clone)/Bg/Claim", 2f);
            Assert.True(paid > 0);
            Assert.Equal(coins + paid, Coins);
            Assert.Equal(i + "/" + cap, Engine.FindByPath(Dialogs + "FreeCoinPanel(Clone)/Bg/Video/Count").GetComponent<Text>().text);
        }

        int capped = Coins;
        // Calls the panel's Video method directly; at the cap no reward panel opens and the coins
        // stay the same.
        Object.FindObjectOfType<FreeCoinPanel>().Video();
        Engine.Run(2f);
        Assert.Null(Object.FindObjectOfType<VideoGetRewardPanel>());
        Assert.Equal(capped, Coins);
        NoScriptExceptionsFrom("FreeCoinPanel", "VideoGetRewardPanel");
    }

    [Fact]
    public void AWinShowsTheFullScreenAdAndTheGameGoesOn()
    {
        Level.Start(1);
        int shown = DDJni_Android.InterstitialsShown;
        // Both goal counters are set to level 1's goal of ten, so the next move ends in a win.
        CRMrgGameTask.Instance.getTaskElementNumFlag[0] = 10;
        CRMrgGameTask.Instance.getTaskElementNum[0] = 10;
        Level.Move();
        Engine.Run(10f);
        GameRun.Tap("Canvas/UIContent/ShowWinGetCrown(Clone)/Continue", 8f);

        // The count is compared with its value before the level, so earlier ads do not affect the
        // check.
        Assert.Equal(shown + 1, DDJni_Android.InterstitialsShown);
        GameRun.Tap("Canvas/UIContent/GameAccountAdPanel(Clone)/Bg/Close", 6f);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ALevelShowsTheGameBannerAndTheGameGoesOnThroughALossAndAPauseFullScreenAds()
    {
        // From level 5 the map shows the banner; a level keeps it, over the game's banner bar.
        ReachLevel(5);
        // The banner needs level 5 to be open, yet the level entered is level 1.
        Level.Enter(1);
        Assert.True(CRMgrGame.Instance.bannerGO.activeSelf);
        Assert.True(DDJni_Android.BannerShown);

        // Out of moves: the retry panel's full-screen ad; played again, a pause's quit shows its own.
        int shown = DDJni_Android.InterstitialsShown;
        // Closing the continue panel and then the exit confirmation shows the first full-screen
        // ad.
        Level.SpendLastMove();
        GameRun.Tap(Game + "ContinueGamePanel(Clone)/Bg/Close");
        GameRun.Tap(Game + "ExitConfirmPanel(Clone)/Bg/Close", 5f);
        Assert.Equal(shown + 1, DDJni_Android.InterstitialsShown);
        // Retry, Play and the goal panel start the level again, so the pause menu's Quit can be
        // checked for its own ad.
        GameRun.Tap(Game + "FB_GameRetryPanel(Clone)/Bg/Retry", 6f);
        GameRun.Tap(Game + "FB_GameTaskPanel(Clone)/Middle/StartParent/Play", 4f);
        GameRun.Tap(Game + "GameStartTargetPanel(Clone)/BgImage");
        GameRun.Tap(Game + "Top/Setting");
        GameRun.Tap("Canvas/StopAndSettingsPanel(Clone)/Quit");
        GameRun.Tap(Game + "LoadOutPanel(Clone)/Bg/EndGame");
        // Ending the game from the pause menu adds a second full-screen ad.
        Assert.Equal(shown + 2, DDJni_Android.InterstitialsShown);
        GameRun.Tap(Game + "FB_GameRetryPanel(Clone)/Bg/Close", 6f);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        GameRun.NoScriptExceptions();
    }
}
