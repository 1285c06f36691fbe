/// <summary>
/// Exactly the six levels, 0..5 with no gaps: LevelModel casts every index up to the member count.
/// Names are also scene names and save keys.
/// </summary>
public enum LevelNames
{
    Stonehenge,
    Aqueduct,
    Bayon,
    EasterIsland,
    GizaPyramid,
    Colosseum
}
