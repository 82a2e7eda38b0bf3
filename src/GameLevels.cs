using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The campaign levels in order; level n is Levels[n - 1].
/// </summary>
public class GameLevels : MonoBehaviour
{
    [System.Serializable]
    public class Level
    {
        public List<CellProperties> TeamB = new List<CellProperties>();
    }

    public Level[] Levels;
}
