/*
 * Drives the unit placement screen through PlacementScene helpers and checks coins, grid counts,
 * unit buttons, team switching and the Go and Back buttons in campaign and sandbox modes. Each
 * test starts from GameTest's empty save, opens the screen at a level, and places a unit by
 * clicking its button and then hovering a cell. Values traced below: a new game holds 1000 coins,
 * the grid limit is 4 at level 1, 6 at level 2 and 12 in sandbox, and Rifleman, Grenadier and Jeep
 * cost 100, 150 and 300.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlacementTests : GameTest
{
    [Fact]
    public void CampaignOpensWithTheSavedCoinsTheLevelsLimitAndRankLockedUnits()
    {
        Save(700, 0, Rank.One);
        PlacementScene scene = Open(false, 2);
        BattlePlacement battle = scene.Battle;

        Assert.Equal(("700", "0 / 6"), (battle.CoinsText.text, battle.GridText.text));
        Assert.False(battle.TeamA_Button.gameObject.activeSelf || battle.TeamB_Button.gameObject.activeSelf);
        Assert.False(battle.GOButton.interactable);
        // The Sniper at rank one is shown locked, priced 250 and badged with the rank that unlocks
        // it, while the Grenadier is already free to use.
        Assert.Equal(new[] { "Rifleman", "Grenadier", "Sniper", "Jeep", "Tank" }, scene.UnitButtons().Select(b => b.name));
        InfantryButton sniper = Button(scene, "Sniper").GetComponent<InfantryButton>();
        Assert.Equal("250", sniper.Price.text);
        Assert.True(sniper.Locked.activeSelf);
        Assert.False(sniper.GetComponent<Button>().interactable);
        Assert.Equal("Badge Three", sniper.RankIcon.sprite.name);
        Assert.False(Button(scene, "Grenadier").GetComponent<InfantryButton>().Locked.activeSelf);

        // The save is read once a session: a later screen keeps what the game holds.
        Save(50, 0, Rank.One);
        // The file now holds 50 coins and memory holds 700, so the reopened screen showing 700
        // means memory wins.
        SaveData.Instance.Coins = 700;
        SceneManager.LoadScene(3);
        Assert.Equal("700", Open(false, 2).Battle.CoinsText.text);
    }

    [Fact]
    public void SandboxOpensWithEndlessCoinsTheWholeGridAndEveryUnitUsable()
    {
        PlacementScene scene = Open(true, 3);

        // Opening sandbox at level 3 still leaves the manager at level 1, so the level argument
        // does not reach it in sandbox.
        Assert.Equal(1, GameManager.Instance.CurrentLevel);
        Assert.Equal(("∞", "0 / 12"), (scene.Battle.CoinsText.text, scene.Battle.GridText.text));
        Assert.True(scene.Battle.TeamA_Button.gameObject.activeSelf && scene.Battle.TeamB_Button.gameObject.activeSelf);
        Assert.True(Button(scene, "Sniper").GetComponent<Button>().interactable);
    }

    [Fact]
    public void SelectingAUnitMovesTheOutlineAndChoosesWhatCellsPlace()
    {
        PlacementScene scene = Open(false);
        scene.ClickUnit("Grenadier");
        scene.ClickUnit("Jeep");

        // The last clicked unit owns the outline, and a hover then places that unit rather than
        // the earlier choice.
        Assert.Same(Button(scene, "Jeep").transform, scene.Battle.Outline.transform.parent);
        Assert.True(scene.Battle.Outline.activeSelf);
        scene.Hover(0, 0);
        Assert.Equal("Jeep", scene.ShownGrid()[0].Cell_UI.ObjToSpawn.name);
    }

    [Fact]
    public void PlacingAUnitShowsItPaysForItAndCountsIt()
    {
        PlacementScene scene = Open(false);
        Place(scene, "Grenadier", 1, 2);

        // Cells are indexed row times 4 plus column, so row 1, column 2 is index 6; paying 150
        // leaves 850.
        UICell cell = scene.ShownGrid()[1 * 4 + 2];
        Assert.True(cell.Icon.enabled);
        Assert.Equal("Grenadier", cell.Icon.sprite.name);
        Assert.Same(cell.Cell_UI, scene.Battle.TeamA.Single());
        Assert.Equal(("850", "1 / 4"), (scene.Battle.CoinsText.text, scene.Battle.GridText.text));
        Assert.True(scene.Battle.GOButton.interactable);
    }

    [Fact]
    public void PlacementIsRefusedWhenTheGridIsFull()
    {
        PlacementScene scene = Open(false);
        for (int column = 0; column < 4; column++)
        {
            Place(scene, "Rifleman", 0, column);
        }
        // Four riflemen at 100 fill the level-1 limit of 4, so the fifth cell stays empty and
        // coins stay at 600.
        scene.Hover(1, 0);

        Assert.False(scene.ShownGrid()[4].Occupied);
        Assert.Equal(("600", "4 / 4"), (scene.Battle.CoinsText.text, scene.Battle.GridText.text));
    }

    [Fact]
    public void PlacementIsRefusedWhenCoinsAreShortAndTheRefusedCellRefundsNothing()
    {
        PlacementScene scene = Open(false, 2);
        for (int column = 0; column < 4; column++)
        {
            Place(scene, "Jeep", 0, column);
        }

        // Three jeeps take 900 of the 1000 coins, and the fourth is refused because 100 is less
        // than 300.
        Assert.False(scene.ShownGrid()[3].Occupied);
        Assert.Equal(("100", "3 / 6"), (scene.Battle.CoinsText.text, scene.Battle.GridText.text));
        scene.Battle.ClearGrid();
        // Clearing refunds only the three placed jeeps, bringing 100 back to 1000.
        Assert.Equal("1000", scene.Battle.CoinsText.text);
    }

    [Fact]
    public void TheSameUnitRemovesItselfWithARefundAndAnotherLeavesTheCell()
    {
        PlacementScene scene = Open(false);
        Place(scene, "Rifleman", 0, 0);
        Place(scene, "Grenadier", 0, 0);

        // Hovering a different unit over an occupied cell keeps the rifleman and charges nothing,
        // so coins stay at 900.
        Assert.Equal("Rifleman", scene.ShownGrid()[0].Cell_UI.ObjToSpawn.name);
        Assert.Equal("900", scene.Battle.CoinsText.text);

        Place(scene, "Rifleman", 0, 0);
        // Hovering the same unit again removes it and refunds 100, and with no units placed Go is
        // disabled again.
        Assert.False(scene.ShownGrid()[0].Occupied || scene.ShownGrid()[0].Icon.enabled);
        Assert.Empty(scene.Battle.TeamA);
        Assert.Equal(("1000", "0 / 4"), (scene.Battle.CoinsText.text, scene.Battle.GridText.text));
        Assert.False(scene.Battle.GOButton.interactable);
    }

    [Fact]
    public void InSandboxEachTeamHasItsOwnFreeGridAndGoNeedsBoth()
    {
        PlacementScene scene = Open(true);
        Place(scene, "Tank", 0, 0);
        Assert.False(scene.Battle.GOButton.interactable);

        Assert.True(scene.ClickTeam(2));
        // A frame must pass after switching teams before team 2's own empty grid is shown.
        EngineLoop.Run(1);
        Assert.False(scene.ShownGrid()[0].Occupied);
        Place(scene, "Jeep", 0, 0);
        Place(scene, "Jeep", 0, 1);
        Assert.Equal("2 / 12", scene.Battle.GridText.text);
        // The 800 spent is the tank for team 1 plus two jeeps at 300 for team 2, so both teams
        // draw on one sandbox balance.
        Assert.Equal(999999999 - 800, scene.Battle.tempCoins);
        Assert.True(scene.Battle.GOButton.interactable);

        scene.ClickTeam(1);
        Assert.Equal("1 / 12", scene.Battle.GridText.text);
    }

    [Fact]
    public void ClearingTheGridEmptiesItAndRefundsEveryUnit()
    {
        PlacementScene scene = Open(false);
        Place(scene, "Rifleman", 0, 0);
        Place(scene, "Jeep", 2, 3);
        // Clearing refunds 100 plus 300, restoring 1000.
        scene.Battle.ClearGrid();

        Assert.DoesNotContain(scene.ShownGrid(), c => c.Occupied);
        Assert.Empty(scene.Battle.TeamA);
        Assert.Equal(("1000", "0 / 4"), (scene.Battle.CoinsText.text, scene.Battle.GridText.text));
    }

    [Fact]
    public void GoInCampaignHandsOverTheTeamsSavesTheCoinsAndLoadsTheNextScene()
    {
        PlacementScene scene = Open(false, 2);
        Place(scene, "Jeep", 1, 1);
        Image bar = scene.Battle.FillBar;
        Assert.True(scene.ClickGo());
        Assert.True(scene.Battle.LoadingScreen.activeSelf);
        // One frame completes the load: the bar fills and the battle scene becomes active.
        EngineLoop.Run(1);

        Assert.Equal(1, bar.fillAmount);
        Assert.Equal("Battle", SceneManager.ActiveScene);
        Assert.Equal((1, 1), (GameManager.Instance.TeamA.Single().RowIndex, GameManager.Instance.TeamA.Single().ColumnIndex));
        // The manager holds the placed jeep at row 1, column 1, and three units for team B at
        // level 2.
        Assert.Equal(3, GameManager.Instance.TeamB.Count);
        Assert.Equal(1, GameManager.Instance.SessionStatus);
        SaveData.Instance = new SaveData();
        GSF_SaveLoad.LoadProgress();
        // Reading the file back gives 700, which is 1000 minus the jeep's 300, so Go saved the
        // coins.
        Assert.Equal(700, SaveData.Instance.Coins);
    }

    [Fact]
    public void GoInSandboxLoadsTheSandboxWithoutSaving()
    {
        PlacementScene scene = Open(true);
        Place(scene, "Rifleman", 0, 0);
        scene.ClickTeam(2);
        EngineLoop.Run(1);
        Place(scene, "Tank", 2, 2);
        scene.ClickGo();
        EngineLoop.Run(1);

        Assert.Equal("Sandbox", SceneManager.ActiveScene);
        Assert.Equal("Tank", GameManager.Instance.TeamB.Single().ObjToSpawn.name);
        // The save folder stays empty, so sandbox Go writes no save.
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath));
    }

    [Theory]
    [InlineData(true, "1")]
    [InlineData(false, "2")]
    public void BackLoadsTheSceneBefore(bool sandbox, string before)
    {
        // Back opens scene "1" from sandbox and scene "2" from the campaign.
        Open(sandbox).Battle.BackButton();

        Assert.Equal(before, SceneManager.ActiveScene);
    }
}
