using UnityEngine;

/// <summary>
/// One rank: the XP needed to reach it from the rank below, and its badge.
/// </summary>
[System.Serializable]
public class XPLevels
{
    public Rank     LevelRank;
    public int      RequiredXP;
    public Sprite   RankIcon;
}
