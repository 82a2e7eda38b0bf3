using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveLoadTests
{
    public SaveLoadTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    [Fact]
    public void SavedProgressIsReadBackIntoAFreshSave()
    {
        SaveData.Instance = new SaveData { Coins = 320, XP = 40, CurrentRank = Rank.Three };
        GSF_SaveLoad.SaveProgress();

        SaveData.Instance = new SaveData();
        GSF_SaveLoad.LoadProgress();

        Assert.Equal((320, 40, Rank.Three), (SaveData.Instance.Coins, SaveData.Instance.XP, SaveData.Instance.CurrentRank));
    }

    [Fact]
    public void WithoutASaveANewGameStarts()
    {
        SaveData.Instance = new SaveData();
        GSF_SaveLoad.LoadProgress();

        Assert.Equal((1000, 0, Rank.One), (SaveData.Instance.Coins, SaveData.Instance.XP, SaveData.Instance.CurrentRank));
    }
}
