/*
 * Runs the pre-battle placement screen. Start loads save data if needed, reads unit definitions
 * from two XML text assets, builds two Rows × Columns UI grids (one per team) and one selection
 * button per soldier and vehicle, then opens on Team A. UICell and InfantryButton call back into
 * it: a button fills TempItem, and a cell checks CheckGridValue and CheckCoinAmount before
 * AddToTeam or RemoveFromTeam, which update the block counters, team lists and tempCoins and then
 * refresh the UI. tempCoins is a working balance that only LevelStart writes back to SaveData.
 * PlayLevel hands both teams to GameManager and starts an async scene load whose progress Update
 * shows on the fill bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml;

public class BattlePlacement : MonoBehaviour
{
    /*------ SCENES ------*/
    [Header("Scene Selection")]
    public Scenes               PreviousScene;
    /// <summary>
    /// LevelStart loads, outside sandbox, the scene named by this enum value's ToString().
    /// </summary>
    public Scenes               NextScene;

    /*------ LOADINGSCREEN ------*/
    [Header("UI Panels")]
    public GameObject           LoadingScreen;
    /// <summary>
    /// Mirrors the async scene load progress from Update once PlayLevel has started loading.
    /// </summary>
    public Image                FillBar;
    public Image                RankIcon;
    public Image                XPBar;

    /*------ GRID ------*/
    [Header("UI Grid")]
    public int Rows;
    /// <summary>
    /// Each grid gets Rows × Columns cells, and Columns also becomes the GridLayoutGroup constraint
    /// count so the cells wrap into rows; in sandbox the product is the placement cap.
    /// </summary>
    public int Columns;
    /// <summary>
    /// The prefab must carry a UICell component, because GenerateCellGrid fetches it from every
    /// instance.
    /// </summary>
    public GameObject UICell;

    public Transform CellParent_1;
    /// <summary>
    /// Team A cells in row-major order, filled by GenerateCellGrid and walked by ClearGrid.
    /// </summary>
    [HideInInspector] public List<UICell> GridCells_1 = new List<UICell>();
    /// <summary>
    /// Number of occupied Team A cells, compared with totalBlocks by CheckGridValue and shown in
    /// GridText.
    /// </summary>
    [HideInInspector] public int Grid_1_Blocks;

    public Transform CellParent_2;
    [HideInInspector] public List<UICell> GridCells_2 = new List<UICell>();
    [HideInInspector] public int Grid_2_Blocks;

    /// <summary>
    /// InfantryButton.SelectItem reparents this under the most recently clicked unit button.
    /// </summary>
    public GameObject Outline;                                                                 // Cell Outline
    /// <summary>
    /// Shows "placed / totalBlocks" for whichever team is currently visible.
    /// </summary>
    public Text GridText;

    /*------ USER INTERFACE ------*/
    public Text CoinsText;
    public Text RankName;

    /*------ LEVELS PROPERTIES ------*/
    [Header("Level Restriction")]
    public LevelRestrictions[] Restrictions;

    /*------ INFANTRY UNITS ------*/
    [Header("Infantry Panel")]
    public TextAsset SoldiersData;
    /// <summary>
    /// The prefab must carry an InfantryButton component, read in GenerateSoldiersList.
    /// </summary>
    public GameObject SoldierButton;
    public RectTransform SoldiersPanel;
    [HideInInspector] public List<Infantry> Soldiers = new List<Infantry>();

    /*------ VEHICLE UNITS ------*/
    [Header("Vehicle Panel")]
    public TextAsset VehiclesData;
    /// <summary>
    /// The prefab must carry a VehicleButton component, read in GenerateVehiclesList.
    /// </summary>
    public GameObject VehicleButton;
    public RectTransform VehiclesPanel;
    [HideInInspector] public List<Vehicle> Vehicles = new List<Vehicle>();

    /*------ START BUTTON ------*/
    public Button GOButton;

    /*------ TEAMS ------*/
    [Header("Teams")]
    public Teams CurrentTeam;

    public Button TeamA_Button;
    public Button TeamB_Button;

    [System.Serializable]
    public class TemporaryItem
    {
        public GameObject ObjToSpawn;
        public Sprite ObjIcon;
        public int ObjPrice;
        public int ObjXP;
    }

    /// <summary>
    /// The unit last picked from a panel; UICell copies its fields into a cell when filling it and
    /// ignores pointer events while ObjToSpawn is null.
    /// </summary>
    public TemporaryItem TempItem;

    [System.Serializable]
    public class LevelRestrictions
    {
        /// <summary>
        /// Restrictions is indexed by CurrentLevel - 1, so element 0 holds the cap for level 1.
        /// </summary>
        public int AvailableBlocks;
    }

    /// <summary>
    /// Holds the occupied cells' own CellProperties objects, added and removed as the player fills
    /// and empties cells.
    /// </summary>
    [HideInInspector] public List<CellProperties> TeamA = new List<CellProperties>();
    [HideInInspector] public List<CellProperties> TeamB = new List<CellProperties>();

    /// <summary>
    /// Read only by PlayLevel outside sandbox, to take the level's preset Team B.
    /// </summary>
    private GameLevels Levels;

    /// <summary>
    /// Coins left during placement: Team A placements subtract from it, and removals and ClearCell
    /// add back.
    /// </summary>
    public int tempCoins;
    /// <summary>
    /// Per-team placement cap: the whole grid in sandbox, otherwise the level's AvailableBlocks.
    /// </summary>
    public int totalBlocks;

    private void Start()
    {
        /*====================================================================================================================*
         *      Hide ad banner
        *=====================================================================================================================*/
        GSF_AdsManager.HideBanner();

        // Found once here and used only later, when PlayLevel reads the level list.
        Levels = FindObjectOfType<GameLevels>();

        // SaveData must exist before the rank, XP and coin reads below; the Initialized flag makes
        // this load happen only once.
        if (!GameManager.Instance.Initialized)
        {
            InitializeGame();
        }

        if (GameManager.Instance.Sandbox)
        {
            // Sandbox always uses level 1's entry and a very large coin balance.
            GameManager.Instance.CurrentLevel = 1;

            tempCoins = 999999999;

            totalBlocks = Rows * Columns;

        }
        else
        {
            tempCoins = SaveData.Instance.Coins;

            // Example: CurrentLevel 3 reads Restrictions[2].AvailableBlocks.
            totalBlocks = Restrictions[GameManager.Instance.CurrentLevel - 1].AvailableBlocks;

            // Outside sandbox the player only places Team A, because PlayLevel takes Team B from
            // the level data.
            TeamA_Button.gameObject.SetActive(false);
            TeamB_Button.gameObject.SetActive(false);
        }

        /*====================================================================================================================*
         *      User Interface
        *=====================================================================================================================*/
        RankIcon.sprite = XPManager.Instance.GetRankBadge(SaveData.Instance.CurrentRank);                                // Set Current Player Rank
        RankName.text = XPManager.Instance.GetRankName();

        // The cast avoids integer division, which would leave the bar empty until a promotion.
        // Example: 50 XP out of 200 required fills 0.25.
        XPBar.fillAmount = (float)SaveData.Instance.XP / XPManager.Instance.GetRequiredXP();                     // Fill the XP bar depending on the progress


        /*====================================================================================================================*
         *      Layout Generation
        *=====================================================================================================================*/
        GenerateCellGrid(CellParent_1, 1);
        // Both grids are built before SetTeam, which shows one parent and hides the other.
        GenerateCellGrid(CellParent_2, 2);

        // The unit lists must be parsed before the panel buttons are generated from them.
        GetMilitaryData(SoldiersData, "Soldiers");
        GetMilitaryData(VehiclesData, "Vehicles");

        GenerateSoldiersList();
        GenerateVehiclesList();

        // Go to TeamA on start
        SetTeam(1);

        UpdateUI();
    }

    private void Update()
    {
        // async stays null until LevelStart starts a load.
        if (async != null)
        {
            FillBar.fillAmount = async.progress;

            // Unity reports load progress up to 0.9 and uses the last tenth for scene activation,
            // so the bar is snapped to full at that point.
            if(async.progress >= 0.9f)
            {
                FillBar.fillAmount = 1;
            }
        }
    }

    /// <summary>
    /// Replaces SaveData.Instance with a new object and lets GSF_SaveLoad.LoadProgress fill it
    /// before the flag is set.
    /// </summary>
    private void InitializeGame()
    {
        SaveData.Instance = new SaveData();

        /*=========================================================================================================*
         *      Initializing SaveData file and loading existing data if exists
        *==========================================================================================================*/
        GSF_SaveLoad.LoadProgress();

        GameManager.Instance.Initialized = true;
    }

    /// <summary>
    /// In sandbox both teams need at least one unit before GO works; otherwise only Team A does.
    /// </summary>
    public void CheckTroops()
    {
        if (GameManager.Instance.Sandbox)
        {
            if (TeamA.Count > 0 && TeamB.Count > 0)
            {
                GOButton.interactable = true;
            }
            else
            {
                GOButton.interactable = false;
            }
        }
        else
        {
            if (TeamA.Count > 0)
            {
                GOButton.interactable = true;
            }
            else
            {
                GOButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Keeps the last result, so a CurrentTeam other than A or B returns the previous value (false
    /// at first).
    /// </summary>
    private bool state;

    /// <summary>
    /// True while the visible team's grid has room. Example: totalBlocks 5 with Grid_1_Blocks 4
    /// gives true, and 5 gives false.
    /// </summary>
    public bool CheckGridValue()
    {
        switch(CurrentTeam)
        {
            case Teams.Team_A:
                state = CheckValue(Grid_1_Blocks);
                break;
            case Teams.Team_B:
                state = CheckValue(Grid_2_Blocks);
                break;
        }

        return state;
    }

    /// <summary>
    /// Only an exact match blocks placement, so this relies on callers never pushing a count past
    /// totalBlocks.
    /// </summary>
    private bool CheckValue(int amount)
    {
        if (amount == totalBlocks)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Example: tempCoins 100 allows a price of 100, leaving 0, but refuses 101.
    /// </summary>
    public bool CheckCoinAmount(int amount)
    {
        if (tempCoins >= amount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Refreshes the GO button state, the grid counter for the visible team and the coin label.
    /// </summary>
    private void UpdateUI()
    {
        CheckTroops();

        switch (CurrentTeam)
        {
            case Teams.Team_A:
                GridText.text = Grid_1_Blocks + " / " + totalBlocks;
                break;
            case Teams.Team_B:
                GridText.text = Grid_2_Blocks + " / " + totalBlocks;
                break;
        }

        // Sandbox mode has infinite coins
        if (GameManager.Instance.Sandbox)
        {
            CoinsText.text = "∞";
        }
        else
        {
            CoinsText.text = tempCoins.ToString();
        }
    }

    /// <summary>
    /// Index 1 shows Team A's grid and 2 shows Team B's. The active team's button is disabled so it
    /// can't be pressed again, and any other index leaves everything unchanged but still refreshes
    /// the UI.
    /// </summary>
    public void SetTeam(int TeamIndex)
    {
        switch(TeamIndex)
        {
            case 1:
                CurrentTeam = Teams.Team_A;
                TeamA_Button.interactable = false;
                TeamB_Button.interactable = true;
                CellParent_1.gameObject.SetActive(true);
                CellParent_2.gameObject.SetActive(false);
                break;
            case 2:
                CurrentTeam = Teams.Team_B;
                TeamA_Button.interactable = true;
                TeamB_Button.interactable = false;
                CellParent_2.gameObject.SetActive(true);
                CellParent_1.gameObject.SetActive(false);
                break;
        }

        UpdateUI();
    }

    /// <summary>
    /// UICell calls this only after the cap and coin checks pass. Only Team A placements are
    /// charged; Team B has no coin cost.
    /// </summary>
    public void AddToTeam(CellProperties Item)
    {
        switch(CurrentTeam)
        {
            case Teams.Team_A:
                TeamA.Add(Item);

                Grid_1_Blocks ++;
                tempCoins -= Item.ObjPrice;
                break;
            case Teams.Team_B:
                TeamB.Add(Item);

                Grid_2_Blocks ++;   
                break;
        }

        UpdateUI();
    }

    /// <summary>
    /// The list entry is found by row and column, not by reference. The refund reads Item.ObjPrice,
    /// so UICell calls this before it zeroes the cell's price.
    /// </summary>
    public void RemoveFromTeam(CellProperties Item)
    {
        switch (CurrentTeam)
        {
            case Teams.Team_A:
                TeamA.Remove(TeamA.Find(i => i.ColumnIndex == Item.ColumnIndex && i.RowIndex == Item.RowIndex));

                Grid_1_Blocks --;
                tempCoins += Item.ObjPrice;
                break;
            case Teams.Team_B:
                TeamB.Remove(TeamB.Find(i => i.ColumnIndex == Item.ColumnIndex && i.RowIndex == Item.RowIndex));

                Grid_2_Blocks --;
                break;
        }

        UpdateUI();
    }

    /// <summary>
    /// x is the row and y the column. Example: with Rows 3 and Columns 4 the list gets 12 cells,
    /// and the one at index 5 caches row 1, column 1. GridIndex 1 fills GridCells_1 and 2 fills
    /// GridCells_2.
    /// </summary>
    private void GenerateCellGrid(Transform Parent, int GridIndex)
    {
        /*================================================================================================*
         *      Set grid layout columns.
        *=================================================================================================*/
        Parent.GetComponent<GridLayoutGroup>().constraintCount = Columns;

        /*================================================================================================*
         *      Generate Cell Items
        *=================================================================================================*/
        for (int x = 0; x < Rows; x ++)
        {
            for (int y = 0; y < Columns; y ++)
            {
                // Spawned at the parent's position; once it is parented, the GridLayoutGroup
                // places it.
                GameObject Cell = Instantiate(UICell, Parent.transform.position, Quaternion.identity);
                Cell.transform.SetParent(Parent);
                // The stored row and column are what RemoveFromTeam later matches on.
                Cell.GetComponent<UICell>().CacheMatrix(x, y);

                switch(GridIndex)
                {
                    case 1:
                        GridCells_1.Add(Cell.GetComponent<UICell>());
                        break;
                    case 2:
                        GridCells_2.Add(Cell.GetComponent<UICell>());
                        break;
                }
            }
        }
    }

    /// <summary>
    /// ClearCell refunds each cell's price to tempCoins, and the team's counter and list are
    /// emptied.
    /// </summary>
    public void ClearGrid()
    {
        switch(CurrentTeam)
        {
            case Teams.Team_A:
                for(int x = 0; x < GridCells_1.Count; x ++)
                {
                    GridCells_1[x].ClearCell();
                    Grid_1_Blocks = 0;
                    TeamA.Clear();
                    TeamA.TrimExcess();
                }
                break;
            case Teams.Team_B:
                for (int x = 0; x < GridCells_2.Count; x++)
                {
                    GridCells_2[x].ClearCell();
                    Grid_2_Blocks = 0;
                    TeamB.Clear();
                    TeamB.TrimExcess();
                }
                break;
        }

        UpdateUI();
    }

    /// <summary>
    /// Each child of the document's last node must contain index, name, price, xp and rank
    /// elements. A missing element throws a null reference, non-numeric numbers throw on int.Parse,
    /// and a rank must name a Rank member. Icons and prefabs load from Resources paths built from
    /// index and name, for example Database/Infantry/{index}/Icon/{name}. Identifiers other than
    /// the two cases add nothing.
    /// </summary>
    private void GetMilitaryData(TextAsset File, string Identifier)
    {
        #region DataStruct
        XmlDocument XmlDoc = new XmlDocument();
        // With no resolver, the parser does not fetch external DTDs or entities named in the XML.
        XmlDoc.XmlResolver = null;
        XmlDoc.LoadXml(File.text);
        // Taking the last child skips a leading XML declaration and reaches the root element.
        XmlNode Node = XmlDoc.LastChild;

        for(int x = 0; x < Node.ChildNodes.Count; x ++)
        {
            XmlNode MilitaryNode = Node.ChildNodes[x];

            string mIndex = MilitaryNode["index"].InnerText;
            string mName = MilitaryNode["name"].InnerText;
            string mPrice = MilitaryNode["price"].InnerText;
            string mXP = MilitaryNode["xp"].InnerText;

            string mRank = MilitaryNode["rank"].InnerText;
            Rank RequiredRank = (Rank)System.Enum.Parse(typeof(Rank), mRank);

            switch (Identifier)
            {
                case "Soldiers":
                    Soldiers.Add(new Infantry(int.Parse(mIndex), mName, Resources.Load<Sprite>("Database/Infantry/" + mIndex + "/Icon/" + mName), int.Parse(mPrice), int.Parse(mXP), Resources.Load<GameObject>("Database/Infantry/" + mIndex + "/Prefab/" + mName), RequiredRank));
                    break;
                case "Vehicles":
                    Vehicles.Add(new Vehicle(int.Parse(mIndex), mName, Resources.Load<Sprite>("Database/Vehicles/" + mIndex + "/Icon/" + mName), int.Parse(mPrice), int.Parse(mXP), Resources.Load<GameObject>("Database/Vehicles/" + mIndex + "/Prefab/" + mName), RequiredRank));
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// One button per parsed soldier, in XML order, parented under the panel's layout.
    /// </summary>
    private void GenerateSoldiersList()
    {
        for(int x = 0; x < Soldiers.Count; x ++)
        {
            GameObject Go = Instantiate(SoldierButton, SoldiersPanel.transform.position, Quaternion.identity);
            Go.transform.SetParent(SoldiersPanel);

            AssignSoldierProperties(Soldiers[x], Go.GetComponent<InfantryButton>());
        }
    }

    /// <summary>
    /// Every property is copied before SetButton, because SetButton reads the icon, price and
    /// required rank to build the display.
    /// </summary>
    private void AssignSoldierProperties(Infantry Soldier, InfantryButton InfantryButton)
    {
        #region DataAssignment
        InfantryButton.name = Soldier.Name;
        InfantryButton.InfantryProperties.Index = Soldier.Index;
        InfantryButton.InfantryProperties.Name = Soldier.Name;
        InfantryButton.InfantryProperties.Icon = Soldier.Icon;
        InfantryButton.InfantryProperties.Price = Soldier.Price;
        InfantryButton.InfantryProperties.xpAmount = Soldier.xpAmount;
        InfantryButton.InfantryProperties.InfantryPrefab = Soldier.InfantryPrefab;
        InfantryButton.InfantryProperties.RequiredRank = Soldier.RequiredRank;

        InfantryButton.SetButton();
        #endregion
    }

    private void GenerateVehiclesList()
    {
        for (int x = 0; x < Vehicles.Count; x ++)
        {
            GameObject Go = Instantiate(VehicleButton, VehiclesPanel.transform.position, Quaternion.identity);
            Go.transform.SetParent(VehiclesPanel);

            AssignVehicleProperties(Vehicles[x], Go.GetComponent<VehicleButton>());
        }
    }

    private void AssignVehicleProperties(Vehicle Vehicle, VehicleButton VehicleButton)
    {
        #region DataAssignment
        VehicleButton.name = Vehicle.Name;
        VehicleButton.VehicleProperties.Index = Vehicle.Index;
        VehicleButton.VehicleProperties.Name = Vehicle.Name;
        VehicleButton.VehicleProperties.Icon = Vehicle.Icon;
        VehicleButton.VehicleProperties.Price = Vehicle.Price;
        VehicleButton.VehicleProperties.xpAmount = Vehicle.xpAmount;
        VehicleButton.VehicleProperties.VehiclePrefab = Vehicle.VehiclePrefab;
        VehicleButton.VehicleProperties.RequiredRank = Vehicle.RequiredRank;

        VehicleButton.SetButton();
        #endregion
    }

    /// <summary>
    /// The lists are copied so GameManager holds its own lists. Outside sandbox, Team B is the
    /// preset army of entry CurrentLevel - 1.
    /// </summary>
    public void PlayLevel()
    {
        // Set team selection
        GameManager.Instance.TeamA = new List<CellProperties>(TeamA);

        if (GameManager.Instance.Sandbox)
        {
            GameManager.Instance.TeamB = new List<CellProperties>(TeamB);
        }
        else
        {
            GameManager.Instance.TeamB = new List<CellProperties>(Levels.Levels[GameManager.Instance.CurrentLevel -1].TeamB);
        }

        // Battle Statistics
        GameManager.Instance.SessionStatus = 1;

        LoadingScreen.SetActive(true);
        StartCoroutine(LevelStart());
    }

    /// <summary>
    /// Returns to build index 1 from sandbox and to index 2 otherwise.
    /// </summary>
    public void BackButton()
    {
        if (GameManager.Instance.Sandbox)
        {
            SceneManager.LoadScene(1);
        }
        else
        {
            SceneManager.LoadScene(2);
        }
    }

    /// <summary>
    /// Set by LevelStart and polled every frame by Update.
    /// </summary>
    AsyncOperation async;
    
    /// <summary>
    /// Outside sandbox it saves coins and loads NextScene; in sandbox it loads the scene named
    /// "Sandbox" without saving.
    /// </summary>
    private IEnumerator LevelStart()
    {
        if (!GameManager.Instance.Sandbox)
        {
            // This amounts to Coins = tempCoins. Example: Coins 500 and tempCoins 350 give 500 -
            // 150 = 350, and it is saved before the load starts.
            SaveData.Instance.Coins -= (SaveData.Instance.Coins - tempCoins);
            GSF_SaveLoad.SaveProgress();
            async = SceneManager.LoadSceneAsync(NextScene.ToString());
        }
        else
        {
            async = SceneManager.LoadSceneAsync("Sandbox");
        }

        LoadingScreen.SetActive(true);
        // The coroutine resumes only once the load operation completes.
        yield return async;
    }
}
