/// <summary>
/// Player and unit ranks, lowest first: units compare them with &lt;=.
/// </summary>
public enum Rank
{
    One,
    Two,
    Three,
    Four,
    Five,
    Six,
    Seven,
    Eight,
    Nine,
    Ten
}

public enum Teams
{
    None,
    Team_A,
    Team_B
}

/// <summary>
/// The build's scenes in build order; a value's name is the scene's name.
/// </summary>
public enum Scenes
{
    MainMenu,
    SandboxMenu,
    LevelSelection,
    BattlePlacement,
    Battle,
    Sandbox
}
