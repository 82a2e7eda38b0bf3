/*
 * Runs the placement screen from the console. It builds the scene from the arguments, runs one
 * second of frames so each behaviour gets Start, and prints the screen. Then it takes one command
 * per input line. Clicks go through PlacementScene, which refuses a click the screen would not
 * take, while "clear", "back" and "xp" call BattlePlacement or XPManager directly. After each
 * handled command one second of frames runs, then the screen is printed unless the command cleared
 * the screen flag. "go" and "back" end the program once the scene changes. The collider, renderer
 * and bounds commands exercise a renderer-bounds cache on bodies kept by name, apart from the
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IxdaRen.SwiftShadows;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

// Starts the placement screen as Unity would load it, then takes one player action a line.
// Usage: dotnet run --project example -- campaign LEVEL | sandbox
bool sandbox = args.FirstOrDefault() == "sandbox";
// Sandbox, or campaign with no level given, starts at level 1; "campaign 3" gives level 3, and a
// level that is not a number makes int.Parse throw.
PlacementScene scene = PlacementScene.Build(sandbox, sandbox || args.Length < 2 ? 1 : int.Parse(args[1]));
BattlePlacement battle = scene.Battle;
// One second is 8 frames of 0.125 s; the first frame sends Start to every running behaviour.
EngineLoop.Run(1);
PrintScreen();
var boundsCache = new ColliderToRendererBoundsCache();
var bodies = new Dictionary<string, GameObject>();

string line;
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so extra spaces are harmless; a blank line gives a null first
    // word and falls to the help text.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string refused = null;
    // Commands whose output is not about the placement screen set this false, so the screen isn't
    // printed after them.
    bool screen = true;
    switch (words.FirstOrDefault())
    {
        case "unit" when words.Length == 2:
            refused = scene.ClickUnit(words[1]) ? null : "no clickable unit " + words[1];
            break;
        // The range check keeps Hover's row * Columns + column index inside the shown grid's cell
        // list.
        case "cell" when words.Length == 3 && int.TryParse(words[1], out int row) && int.TryParse(words[2], out int column)
                          && row >= 0 && row < battle.Rows && column >= 0 && column < battle.Columns:
            scene.Hover(row, column);
            break;
        case "team" when words.Length == 2 && (words[1] == "A" || words[1] == "B"):
            refused = scene.ClickTeam(words[1] == "A" ? 1 : 2) ? null : "the Team " + words[1] + " button can't be clicked";
            break;
        case "clear":
            battle.ClearGrid();
            break;
        case "go":
            if (!scene.ClickGo())
            {
                refused = "GO is off";
                break;
            }
            // The loop ends when the loaded scene removes the BattlePlacement's object, because a
            // destroyed object compares equal to null; the fill bar is printed after each frame
            // until then.
            while (battle != null)
            {
                EngineLoop.Frame();
                Console.WriteLine("Loading bar: " + battle.FillBar.fillAmount);
            }
            Console.WriteLine("Scene loaded: " + SceneManager.ActiveScene);
            // GameManager survives the load because it is kept with DontDestroyOnLoad, so its
            // teams can still be read here.
            Console.WriteLine("Team A: " + Units(GameManager.Instance.TeamA));
            Console.WriteLine("Team B: " + Units(GameManager.Instance.TeamB));
            return;
        case "back":
            battle.BackButton();
            Console.WriteLine("Scene loaded: " + SceneManager.ActiveScene);
            return;
        case "xp" when words.Length == 2 && int.TryParse(words[1], out int xp):
            XPManager.Instance.AddXp(xp);
            Console.WriteLine($"Rank: {XPManager.Instance.GetRankName()} ({XPManager.Instance.GetRankBadge(XPManager.Instance.PlayerRank).name})"
                + $"   XP: {SaveData.Instance.XP}   still required: {XPManager.Instance.GetRequiredXP() - SaveData.Instance.XP}"
                + $"   saved in {Application.persistentDataPath}");
            screen = false;
            break;
        case "pause":
            // Pause(true) and then Pause(false) send OnApplicationPause to the running behaviours,
            // as when the app leaves and comes back; the notifications scheduled in between are
            // printed.
            EngineLoop.Pause(true);
            Console.WriteLine($"Now {DateTime.Now:yyyy-MM-dd HH:mm}; notification types {NPBinding.NotificationService.RegisteredTypes}; scheduled:");
            NPBinding.NotificationService.Scheduled.ForEach(n => Console.WriteLine($"  {n.FireDate:yyyy-MM-dd HH:mm}, repeat {n.RepeatInterval}: {n.AlertBody}"));
            EngineLoop.Pause(false);
            Console.WriteLine($"Back in the app; scheduled: {NPBinding.NotificationService.Scheduled.Count}");
            screen = false;
            break;
        // Reusing a name replaces the body in the dictionary; the earlier GameObject stays in the
        // scene.
        case "collider" when words.Length == 2 || words.Length == 8:
            bodies[words[1]] = new GameObject(words[1]);
            bodies[words[1]].AddComponent<Collider>();
            if (words.Length == 8)
            {
                bodies[words[1]].AddComponent<Renderer>().bounds = ReadBounds(words);
            }
            Console.WriteLine(words[1] + ": a collider " + (words.Length == 8 ? "with a renderer" : "without a renderer"));
            screen = false;
            break;
        // Only a body that already has a renderer can take new bounds.
        case "renderer" when words.Length == 8 && bodies.ContainsKey(words[1]) && bodies[words[1]].GetComponent<Renderer>() != null:
            bodies[words[1]].GetComponent<Renderer>().bounds = ReadBounds(words);
            Console.WriteLine(words[1] + ": renderer bounds now " + ReadBounds(words));
            screen = false;
            break;
        case "bounds" when words.Length == 2 && bodies.ContainsKey(words[1]):
            Console.WriteLine(words[1] + ": " + (boundsCache.GetRendererBoundsFromCollider(bodies[words[1]].GetComponent<Collider>(), out Bounds bounds) ? bounds.ToString() : "no bounds"));
            screen = false;
            break;
        case "clearcache":
            boundsCache.Clear();
            Console.WriteLine("Bounds cache cleared");
            screen = false;
            break;
        default:
            Console.WriteLine("Lines: unit NAME | cell ROW COLUMN | team A|B | clear | go | back | xp N | pause"
                + " | collider NAME [CX CY CZ SX SY SZ] | renderer NAME CX CY CZ SX SY SZ | bounds NAME | clearcache");
            // continue skips the frame run and the screen print that follow every other command.
            continue;
    }
    if (refused != null)
    {
        Console.WriteLine("(" + refused + ")");
    }
    // Runs after refused commands too, so frames pass even when nothing was clicked.
    EngineLoop.Run(1);
    if (screen)
    {
        PrintScreen();
    }
}

Bounds ReadBounds(string[] words)
{
    // The six numbers after the name are center x, y, z and size x, y, z, read with the invariant
    // culture so a dot is the decimal mark; "box 0 1 0 2 2 2" gives center (0, 1, 0) and size (2,
    // 2, 2).
    float[] n = words.Skip(2).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
    return new Bounds(new Vector3(n[0], n[1], n[2]), new Vector3(n[3], n[4], n[5]));
}

// Each unit prints as its prefab name, then its row and column, such as "Rifleman at 0 1".
string Units(List<CellProperties> team) =>
    string.Join(", ", team.Select(c => c.ObjToSpawn.name + " at " + c.RowIndex + " " + c.ColumnIndex));

void PrintScreen()
{
    Console.WriteLine();
    Console.WriteLine($"Rank: {battle.RankIcon.sprite?.name} {battle.RankName.text}   XP bar: {battle.XPBar.fillAmount:0.##}");
    Console.WriteLine($"Coins: {battle.CoinsText.text}   Grid: {battle.GridText.text}   Team: {battle.CurrentTeam}   Team buttons: "
        + (battle.TeamA_Button.gameObject.activeSelf ? $"shown (A {Clickable(battle.TeamA_Button)}, B {Clickable(battle.TeamB_Button)})" : "hidden"));
    Console.WriteLine("   " + string.Concat(Enumerable.Range(0, battle.Columns).Select(c => c.ToString().PadRight(11))));
    List<UICell> grid = scene.ShownGrid();
    for (int row = 0; row < battle.Rows; row++)
    {
        // An empty cell shows ".", and each column is padded to 11 characters to match the header.
        Console.WriteLine(row.ToString().PadRight(3) + string.Concat(Enumerable.Range(0, battle.Columns)
            .Select(c => grid[row * battle.Columns + c]).Select(c => (c.Occupied ? c.Cell_UI.ObjToSpawn.name : ".").PadRight(11))));
    }
    foreach (GameObject button in scene.UnitButtons())
    {
        // Child indexes 1, 2 and 3 are RankIcon, Price and Locked, in the order UnitButton adds
        // them.
        Image rankIcon = button.transform.GetChild(1).GetComponent<Image>();
        // " > " marks the button that the Outline is currently parented under.
        Console.WriteLine((battle.Outline.transform.parent == button.transform ? " > " : "   ") + button.name.PadRight(11)
            + button.transform.GetChild(2).GetComponent<Text>().text.PadRight(6)
            + (button.transform.GetChild(3).gameObject.activeSelf ? "locked" + (rankIcon.sprite == null ? ", " : " (" + rankIcon.sprite.name + "), ") : "")
            + Clickable(button.GetComponent<Button>()));
    }
    Console.WriteLine("GO: " + (battle.GOButton.interactable ? "on" : "off"));
}

string Clickable(Button button) => button.interactable ? "clickable" : "not clickable";
