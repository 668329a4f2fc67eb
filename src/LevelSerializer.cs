/// <summary>
/// Costume bonus kinds, and bit flags recording level unlock and completion progress.
/// </summary>
public enum CostumeBonusTypes
{
    None,
    Music,
    Power,
}

[System.FlagsAttribute]
enum LevelProgress
{
    Unlocked = 0,
    Completed = 1 << 0,
    CrystalFound = 1 << 1,
    ChallengeCompleted = 1 << 2,
}
