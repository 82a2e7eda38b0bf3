/// <summary>
/// The player's progress. A fresh one holds a new game's defaults.
/// </summary>
[System.Serializable]
public class SaveData
{
    public static SaveData Instance;

    public int Coins = 1000;
    public int XP;
    public Rank CurrentRank = Rank.One;
}
