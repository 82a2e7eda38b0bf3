/*
 * Round-trips progress through GSF_SaveLoad, reading saved values into a fresh SaveData; with no
 * file present, loading yields a new game of 1000 coins, 0 XP and rank one.
 */
using Xunit;

public class SaveLoadTests : GameTest
{
    [Fact]
    public void SavedProgressIsReadBackIntoAFreshSave()
    {
        Save(320, 40, Rank.Three);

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
