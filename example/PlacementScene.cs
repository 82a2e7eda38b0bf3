/*
 * Builds, in code, the objects the placement screen expects to find, then stands in for the
 * player's pointer on them. Build runs first: it creates the persistent GameManager and XPManager
 * if none exist, an inactive "Prefabs" holder with the cell and unit-button templates, a
 * BattlePlacement wired to grids, texts, buttons and panels, and a GameLevels list made from its
 * restrictions. The returned instance keeps that BattlePlacement. The input methods read what the
 * BattlePlacement has filled in since (panel children, grid cell lists, team and GO buttons) and
 * return false wherever the screen would ignore the click.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the placement screen: builds the scene's objects as the scene holds
/// them, and turns the player's pointer into the clicks and hovers the screen receives.
/// </summary>
public class PlacementScene
{
    public BattlePlacement Battle;

    /// <summary>
    /// Every Rank in declaration order; Build uses each value's int as an index into RequiredXP, so
    /// that array needs one entry per rank.
    /// </summary>
    private static readonly Rank[] Ranks = (Rank[])System.Enum.GetValues(typeof(Rank));
    /// <summary>
    /// Ten entries for the ten ranks, paired by position: Rank.Three is index 2 and gets 250.
    /// </summary>
    private static readonly int[] RequiredXP = { 0, 100, 250, 500, 800, 1200, 1700, 2300, 3000, 4000 };

    /// <summary>
    /// The persistent managers come once per run, as the menus leave them; the mode and level are
    /// the menus' choice.
    /// </summary>
    public static PlacementScene Build(bool sandbox, int level)
    {
        // A second Build in the same run finds the GameManager made by the first, reuses both
        // managers and only resets mode and level below.
        if (GameManager.Instance == null)
        {
            // AddComponent sends Awake at once, which sets GameManager.Instance and marks the
            // object DontDestroyOnLoad, so the lines below can use Instance right away.
            new GameObject("GameManager").AddComponent<GameManager>();
            XPManager xp = new GameObject("XPManager").AddComponent<XPManager>();
            xp.PlayerRank = Rank.One;
            // The badge sprites are named "Badge One", "Badge Two" and so on, which is what the
            // console shows as the rank icon.
            xp.RankLevels = Ranks.Select(r => new XPLevels { LevelRank = r, RequiredXP = RequiredXP[(int)r], RankIcon = new Sprite { name = "Badge " + r } }).ToArray();
        }
        GameManager.Instance.Sandbox = sandbox;
        GameManager.Instance.CurrentLevel = level;

        // Prefabs are assets, outside the running scene.
        var assets = new GameObject("Prefabs");
        // Children of this inactive holder are never activeInHierarchy, so the frame loop gives
        // the templates no Start or Update, and FindObjectOfType skips them. Copies made with
        // Instantiate have no parent and keep the template's own active flag, so they are live.
        assets.SetActive(false);

        GameObject cell = Child(assets, "UICell");
        UICell uiCell = cell.AddComponent<UICell>();
        // The template's trigger has no entries; Hover calls OnPointerEnter on the grid cells,
        // which does something only for PointerEnter entries in their triggers list.
        cell.AddComponent<EventTrigger>();
        uiCell.Cell_UI = new CellProperties();
        uiCell.Icon = Child(cell, "Icon").AddComponent<Image>();
        uiCell.Icon.enabled = false;

        var battle = new GameObject("BattlePlacement").AddComponent<BattlePlacement>();
        // 3 rows by 4 columns give 12 cells, indexed row * Columns + column, so row 2, column 3 is
        // cell 11.
        battle.Rows = 3;
        battle.Columns = 4;
        battle.UICell = cell;
        battle.CellParent_1 = Grid("Grid A");
        battle.CellParent_2 = Grid("Grid B");
        battle.Outline = new GameObject("Outline");
        battle.Outline.SetActive(false);
        battle.GridText = Ui<Text>("GridText");
        battle.CoinsText = Ui<Text>("CoinsText");
        battle.RankName = Ui<Text>("RankName");
        battle.RankIcon = Ui<Image>("RankIcon");
        battle.XPBar = Ui<Image>("XPBar");
        battle.LoadingScreen = new GameObject("LoadingScreen");
        battle.FillBar = Child(battle.LoadingScreen, "FillBar").AddComponent<Image>();
        battle.FillBar.fillAmount = 0;
        battle.LoadingScreen.SetActive(false);
        // One restriction per level, allowing 4, 6 and 8 blocks; the GameLevels list below is made
        // from this array, so it has three levels too.
        battle.Restrictions = new[] { 4, 6, 8 }.Select(b => new BattlePlacement.LevelRestrictions { AvailableBlocks = b }).ToArray();
        // Resources.Load gives null when no file exists at that path beside the program.
        battle.SoldiersData = Resources.Load<TextAsset>("Database/Soldiers");
        battle.VehiclesData = Resources.Load<TextAsset>("Database/Vehicles");
        battle.SoldierButton = UnitButton<InfantryButton>(assets, "SoldierButton");
        battle.SoldierButton.GetComponent<InfantryButton>().InfantryProperties = new Infantry(0, null, null, 0, 0, null, Rank.One);
        battle.VehicleButton = UnitButton<VehicleButton>(assets, "VehicleButton");
        battle.VehicleButton.GetComponent<VehicleButton>().VehicleProperties = new Vehicle(0, null, null, 0, 0, null, Rank.One);
        // The cast holds because each GameObject's transform here is a RectTransform.
        battle.SoldiersPanel = (RectTransform)new GameObject("SoldiersPanel").transform;
        battle.VehiclesPanel = (RectTransform)new GameObject("VehiclesPanel").transform;
        battle.GOButton = Ui<Button>("GOButton");
        battle.TeamA_Button = Ui<Button>("TeamA_Button");
        battle.TeamB_Button = Ui<Button>("TeamB_Button");
        battle.TempItem = new BattlePlacement.TemporaryItem();
        battle.NextScene = Scenes.Battle;

        // Level n's enemy is n + 1 riflemen on the first row.
        new GameObject("GameLevels").AddComponent<GameLevels>().Levels = battle.Restrictions.Select((r, n) => new GameLevels.Level
        {
            TeamB = Enumerable.Range(0, n + 2).Select(c => new CellProperties { ColumnIndex = c, ObjToSpawn = Resources.Load<GameObject>("Database/Infantry/0/Prefab/Rifleman"), ObjPrice = 100, xpAmount = 10 }).ToList()
        }).ToArray();

        return new PlacementScene { Battle = battle };
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static Transform Grid(string name)
    {
        var grid = new GameObject(name);
        grid.AddComponent<GridLayoutGroup>();
        return grid.transform;
    }

    private static T Ui<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// dynamic binds Icon, RankIcon, Price and Locked by name at run time, so T must have members
    /// with those names or the assignment throws. The children are added in the order Icon,
    /// RankIcon, Price, Locked; the console reads them back by child index 1 to 3, so that order
    /// must stay.
    /// </summary>
    private static GameObject UnitButton<T>(GameObject assets, string name) where T : MonoBehaviour, new()
    {
        GameObject button = Child(assets, name);
        button.AddComponent<Button>();
        dynamic unit = button.AddComponent<T>();
        unit.Icon = Child(button, "Icon").AddComponent<Image>();
        unit.RankIcon = Child(button, "RankIcon").AddComponent<Image>();
        unit.Price = Child(button, "Price").AddComponent<Text>();
        unit.Locked = Child(button, "Locked");
        return button;
    }

    /// <summary>
    /// Lazy: yields the soldiers panel's children, then the vehicles panel's, in child order, as
    /// they are when enumerated.
    /// </summary>
    public IEnumerable<GameObject> UnitButtons()
    {
        foreach (Transform panel in new Transform[] { Battle.SoldiersPanel, Battle.VehiclesPanel })
        {
            for (int i = 0; i < panel.childCount; i++)
            {
                yield return panel.GetChild(i).gameObject;
            }
        }
    }

    /// <summary>
    /// A click on a unit button; a button that is not interactable takes none.
    /// </summary>
    public bool ClickUnit(string name)
    {
        // When two buttons share a name, the first in panel order is the one clicked.
        GameObject button = UnitButtons().FirstOrDefault(b => b.name == name);
        if (button == null || !button.GetComponent<Button>().interactable)
        {
            return false;
        }
        // Each button carries only one of the two components; the other GetComponent gives null
        // and ?. skips that call.
        button.GetComponent<InfantryButton>()?.SelectItem();
        button.GetComponent<VehicleButton>()?.SelectItem();
        return true;
    }

    public List<UICell> ShownGrid()
    {
        // Grid B counts as shown whenever its own parent object is active, whatever the state of
        // Grid A.
        return Battle.CellParent_2.gameObject.activeSelf ? Battle.GridCells_2 : Battle.GridCells_1;
    }

    /// <summary>
    /// The pointer moves onto cell row, column of the grid shown.
    /// </summary>
    public void Hover(int row, int column)
    {
        // No range check here: row 1, column 2 is index 6 of the 12; callers keep row and column
        // inside Rows and Columns.
        ShownGrid()[row * Battle.Columns + column].GetComponent<EventTrigger>().OnPointerEnter(new BaseEventData());
    }

    public bool ClickTeam(int team)
    {
        Button button = team == 1 ? Battle.TeamA_Button : Battle.TeamB_Button;
        // A hidden team button, or one under a hidden parent, refuses the click just as a
        // non-interactable one does.
        if (!button.gameObject.activeInHierarchy || !button.interactable)
        {
            return false;
        }
        // Team A is 1 and Team B is 2.
        Battle.SetTeam(team);
        return true;
    }

    public bool ClickGo()
    {
        if (!Battle.GOButton.interactable)
        {
            return false;
        }
        // PlayLevel only starts the change of scene; the caller must run frames for the load to go
        // on.
        Battle.PlayLevel();
        return true;
    }
}
