/*
 * Exercises the pet care scene from the map. EnterPetCare boots, saves the levels below the one
 * given as won, runs an optional setup hook and taps the map's pet button, then waits for the
 * PetCare scene. Paths are built from the Scene prefix, and Under collects the components below
 * one of them. Energy and Exp read the energy slider and the saved pet tool experience, so a test
 * can compare them before and after a tap. The hook lets a test seed the pet's level, its
 * experience or the prize wheel's countdown before the scene reads them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The pet care scene, choosing a pet and the pet prize wheel.</summary>
public class PetTests
{
    /// <summary>
    /// Ends with a slash, so sub-paths are appended directly.
    /// </summary>
    const string Scene = "Canvas/UIContent/";

    /// <summary>A player who has won the levels below <paramref name="level"/> enters the pet scene from the map.</summary>
    static void EnterPetCare(int level = 1, Action before = null)
    {
        GameRun.Boot();
        GameRun.ClearLevelsBelow(level);
        // Runs after the levels are saved and before the scene opens, so the scene starts from the
        // seeded values.
        before?.Invoke();
        GameRun.Tap("Canvas/PetButton", 4f);
        Assert.Equal("PetCare", SceneManager.GetActiveScene().name);
    }

    static T[] Under<T>(string path) where T : Component
    {
        // GetComponentsInChildren without includeInactive returns only active components, so
        // hidden items are not counted.
        return Engine.FindByPath(Scene + path).GetComponentsInChildren<T>();
    }

    static void Tap(Component c, float seconds)
    {
        // Same guard as the map tests: a hidden or non-interactable target fails the test instead
        // of being clicked.
        Assert.True(c.gameObject.activeInHierarchy && c.GetComponent<Button>().interactable, "not tappable: " + c.name);
        c.GetComponent<Button>().onClick.Invoke();
        Engine.Run(seconds);
    }

    /// <summary>
    /// The fill slider's value; it reads 0.1 after one point of experience at level 1.
    /// </summary>
    static float Energy => Engine.FindByPath(Scene + "Top/PanelMove/ButtonPanel/Energy/Fill").GetComponent<Slider>().value;

    static int Exp => UIUserDatasMgr.GetInstance().GetUserPetToolEXP();

    [Fact]
    public void ACategoryListsItsItemsAnItemRaisesTheEnergyOnceAndBackReturnsToTheMap()
    {
        EnterPetCare(3);
        // Levels 1-2 reached give the food item of level 1 and the toy of level 2; food's second item (level 3) is locked.
        GameCategory[] categories = Under<GameCategory>("Table/Categories");
        // Levels 1 and 2 reached unlock exactly these two categories.
        Assert.Equal(new[] { 1, 2 }, categories.Select(c => c.index));
        Assert.Equal(new[] { "Apple", "Fish" }, Under<GameItem>("Table/Items").Select(i => i.gameItemModel.name));

        // Choosing the toy category swaps the item list to its single item.
        Tap(categories[1].gameCategoryButton, 3f);
        GameItem toy = Under<GameItem>("Table/Items").Single();
        Assert.Equal("Ball", toy.gameItemModel.name);
        // One use of the toy is left before it is used.
        Assert.Equal("1", Under<GameCategory>("Table/Categories")[1].toolNumText.text);

        // Eight seconds lets the use animation play out.
        Tap(toy, 8f);
        Assert.True(UIUserDatasMgr.GetInstance().GetUserPetToolIsUsed(1, 5));
        // Its use played out, the Skip shown over it is gone.
        Assert.False(Engine.FindByPath(Scene + "Skip").activeSelf);
        Assert.Equal(1, Exp);
        // One use gives 1 experience and the bar reads 0.1, compared to three decimal places, so
        // ten uses fill the level 1 bar.
        Assert.Equal(0.1f, Energy, 3);
        Assert.Equal("0", Under<GameCategory>("Table/Categories")[1].toolNumText.text);

        // Used up: it plays again but gives no more energy.
        Tap(Under<GameItem>("Table/Items").Single(), 8f);
        // Experience and energy have not moved from the first use.
        Assert.Equal(1, Exp);
        Assert.Equal(0.1f, Energy, 3);

        // Back returns to the map scene.
        GameRun.Tap(Scene + "Top/PanelMove/ButtonPanel/Back", 3f);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void ALockedItemOnlyTellsItsLevel()
    {
        EnterPetCare(2);
        // Index 1 is the food category's second item, locked until level 3 for a player who has
        // only reached level 2.
        Tap(Under<GameItem>("Table/Items")[1], 0.3f);
        Assert.Equal("Unlock at level 3", Engine.FindByPath(Scene + "TipText").GetComponent<Text>().text);
        Engine.Run(3f);
        Assert.False(Engine.FindByPath(Scene + "Skip").activeSelf);
        // No use was played, so the experience stays 0.
        Assert.Equal(0, Exp);
    }

    [Fact]
    public void AFullEnergyBarOpensTheChestAndItsPrizesAreGranted()
    {
        // Experience 9 is seeded: one use makes 10, which fills the level 1 bar and opens the
        // chest.
        EnterPetCare(1, () => UIUserDatasMgr.GetInstance().SetUserPetToolEXP(9));
        int coins = UIUserDatasMgr.GetInstance().Coins;
        Tap(Under<GameItem>("Table/Items")[0], 8f);
        const string chest = Scene + "GetChestPanel(Clone)/";
        Assert.NotNull(Engine.FindByPath(chest + "Claim"));
        // Opening the chest paid 75 coins and raised the pet to level 2.
        Assert.Equal(coins + 75, UIUserDatasMgr.GetInstance().Coins);
        Assert.Equal(2, UIUserDatasMgr.GetInstance().GetUserPetToolLevel());
        // The first level-up starts the prize wheel's countdown.
        Assert.Equal(1, UITaskPetPrizes.Current.GetTaskStep());

        // A second tap while the first one's tween runs opens no second chest.
        GameRun.Tap(chest + "Claim", 0.05f);
        // The first tap runs only 0.05 seconds, so the second lands while the first one's tween
        // still runs.
        GameRun.Tap(chest + "Claim", 3f);
        // Exactly one cloned child under the chest panel means the double tap spawned no second
        // chest.
        Assert.Single(Engine.FindByPath(Scene + "GetChestPanel(Clone)").transform.Cast<Transform>(), c => c.name.EndsWith("(Clone)"));
        GameRun.Tap(chest + "Claim", 3f);
        // The first chest's booster comes without a video.
        GameRun.Tap(chest + "Video", 4f);
        // Summed over all five booster kinds, so whichever one the chest gives, the total is
        // exactly one.
        int boosters = new[] { BrPropId.GHammer, BrPropId.GTrain, BrPropId.GRocket, BrPropId.GBombColors, BrPropId.GBombArea }
            .Sum(p => SaUiRewardMgr.Current.getCountByPropId(p));
        Assert.Equal(1, boosters);
        GameRun.Tap(chest + "Claim", 1f);
        Assert.Null(Engine.FindByPath(chest + "Claim"));
        // The level label follows the saved pet level.
        Assert.Equal("Lv.2", Engine.FindByPath(Scene + "Top/PanelMove/ButtonPanel/Energy/Level").GetComponent<Text>().text);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void ALaterChestsBoosterIsWonByAWatchedVideo()
    {
        EnterPetCare(1, () =>
        {
            UIUserDatasMgr.GetInstance().SetUserPetToolLevel(2);
            // Level 2 with experience 29: one use reaches 30 and raises the pet to level 3.
            UIUserDatasMgr.GetInstance().SetUserPetToolEXP(29);
        });
        Tap(Under<GameItem>("Table/Items")[0], 8f);
        const string chest = Scene + "GetChestPanel(Clone)/";
        GameRun.Tap(chest + "Claim", 3f);
        GameRun.Tap(chest + "Claim", 3f);
        // No guidance tutorial is attached to this chest.
        Assert.Null(Engine.FindByPath(chest + "GuidanceTutorial(Clone)"));
        GameRun.Tap(chest + "Video", 4f);
        // The Video button hides once the watched video has paid out.
        Assert.False(Engine.FindByPath(chest + "Video").activeSelf);
        int boosters = new[] { BrPropId.GHammer, BrPropId.GTrain, BrPropId.GRocket, BrPropId.GBombColors, BrPropId.GBombArea }
            .Sum(p => SaUiRewardMgr.Current.getCountByPropId(p));
        Assert.Equal(1, boosters);
        Assert.Equal(3, UIUserDatasMgr.GetInstance().GetUserPetToolLevel());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheChosenPetReplacesTheShownOneAndIsKeptAfterARestart()
    {
        // Level 145 opens the fourth stage, whose pet the scene shows with the tool of its first level.
        EnterPetCare(146);
        var pet = Engine.FindByPath(Scene + "BgPanel/curBg/Pet").GetComponent<Spine.Unity.SkeletonGraphic>();
        Assert.Equal("pet4", pet.initialSkinName);
        Assert.Equal("Apple", Under<GameItem>("Table/Items").Single().gameItemModel.name);

        GameRun.Tap(Scene + "Top/PanelMove/ButtonPanel/ChoosePet", 1f);
        ChoiceCell[] cells = Under<ChoiceCell>("ChoicePetPanel(Clone)");
        Assert.Equal(new[] { "Name : Kitty", "Name : Stripes", "Name : Hops", "Name : Pet 4" }, cells.Take(4).Select(c => c.name.text));
        // The first four pets can be chosen and the fifth cannot.
        Assert.Equal(new[] { true, true, true, true, false }, cells.Take(5).Select(c => c.GetComponent<Button>().interactable));
        Assert.True(cells[3].gou.gameObject.activeSelf);

        Tap(cells[0], 3f);
        Assert.Null(Engine.FindByPath(Scene + "ChoicePetPanel(Clone)"));
        // Choosing the first pet closes the panel and switches the shown skin.
        Assert.Equal("cat", pet.initialSkinName);
        // The item list now holds two items, where the fourth pet had one.
        Assert.Equal(new[] { "Apple", "Fish" }, Under<GameItem>("Table/Items").Select(i => i.gameItemModel.name));

        GameRun.Restart();
        // After a restart, the saved choice still reads pet id 1.
        Assert.Equal(1, UIUserDatasMgr.GetCurrentChoicePetId());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheReadyPrizeWheelSpinsAndPaysItsPrize()
    {
        // The pet has levelled up and the wheel's countdown has run out.
        EnterPetCare(1, () =>
        {
            UIUserDatasMgr.GetInstance().SetUserPetToolLevel(2);
            UITaskPetPrizes.Current.OnPetLevelUp(420);
            // After OnPetLevelUp starts the countdown, its end time is overwritten with 1, so the
            // wheel reads as ready when the scene loads and its label shows Open.
            PlayerPrefs.SetInt("Task_1011_CountDownEndTime", 1);
        });
        Assert.Equal("Open", Engine.FindByPath(Scene + "Right/Prizes/Time").GetComponent<Text>().text);

        const string wheel = Scene + "PetPrizesPanel(Clone)/Bg/";
        GameRun.Tap(Scene + "Right/Prizes", 1f);
        // Level 2 opens the prize of cell 8 but not those of cells 9 and 10.
        Assert.Equal(new[] { "Lv.3", "Lv.4" }, Under<Text>("PetPrizesPanel(Clone)/Bg").Where(t => t.text.StartsWith("Lv")).Select(t => t.text));
        GameRun.Tap(wheel + "Start", 4f);
        // The long run after Stop lets the wheel settle and show its reward.
        GameRun.Tap(wheel + "Stop", 10f);
        Assert.True(Engine.FindByPath(wheel + "Reward").activeSelf);

        // The prize shown is the cell with its picture and amount.
        PetPrizesPanel panel = Engine.FindByPath(Scene + "PetPrizesPanel(Clone)").GetComponent<PetPrizesPanel>();
        // The prize cell is the one whose sprite name and amount text both match the shown award;
        // Single fails when no cell or more than one matches.
        int cell = Enumerable.Range(0, 10).Single(i => panel.awardImage[i].GetComponent<Image>().sprite.name == panel.award.GetComponent<Image>().sprite.name
            && panel.awardImageText[i].GetComponent<Text>().text == panel.awardText.GetComponent<Text>().text);
        // Cell indexes follow the order of the config's wheel contents.
        BrProp prize = SaGameConfig.GetPetCareWheelContents()[cell];
        int before = SaUiRewardMgr.Current.getCountByPropId(prize.propId);
        GameRun.Tap(wheel + "Reward/Get", 1f);
        // An infinity prop is granted as time left rather than as a count, so it is checked by
        // that time.
        if (prize.propId.IsInfinity())
            Assert.True(SaUiRewardMgr.Current.getInfinityToolLastTime(prize.propId) > 0);
        else
            Assert.Equal(before + prize.propNum, SaUiRewardMgr.Current.getCountByPropId(prize.propId));
        // Collecting the prize closes the wheel panel.
        Assert.Null(Engine.FindByPath(Scene + "PetPrizesPanel(Clone)"));
        // Collected: the wheel waits for its next countdown.
        Assert.Equal(1, UITaskPetPrizes.Current.GetTaskStep());
        GameRun.NoScriptExceptions();
    }
}
