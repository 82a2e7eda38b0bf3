using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game keep their state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new run of the game with no save: an empty save folder, no scene, no managers.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        SceneManager.LoadScene(0);
        foreach (MonoBehaviour manager in new MonoBehaviour[] { GameManager.Instance, XPManager.Instance })
        {
            if (manager != null)
            {
                Object.DestroyImmediate(manager.gameObject);
            }
        }
    }

    protected static void Save(int coins, int xp, Rank rank)
    {
        SaveData.Instance = new SaveData { Coins = coins, XP = xp, CurrentRank = rank };
        GSF_SaveLoad.SaveProgress();
    }

    protected static PlacementScene Open(bool sandbox, int level = 1)
    {
        PlacementScene scene = PlacementScene.Build(sandbox, level);
        EngineLoop.Run(1);
        return scene;
    }

    protected static void Place(PlacementScene scene, string unit, int row, int column)
    {
        scene.ClickUnit(unit);
        scene.Hover(row, column);
    }

    protected static GameObject Button(PlacementScene scene, string unit)
    {
        return scene.UnitButtons().Single(b => b.name == unit);
    }
}
