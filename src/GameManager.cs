using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persists across scenes: the menus set the mode and level, the placement screen hands it the
/// teams for the battle.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public bool Initialized;
    public bool Sandbox;
    public int CurrentLevel;

    public List<CellProperties> TeamA = new List<CellProperties>();
    public List<CellProperties> TeamB = new List<CellProperties>();

    public int SessionStatus;

    private void Awake()
    {
        if (GameManager.Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);
    }
}
