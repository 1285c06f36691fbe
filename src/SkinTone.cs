/// <summary>
/// Names are also skin texture names, and the value names the hair texture ("hair00").
/// </summary>
public enum SkinTone
{
    Light = 0,
    Medium = 1,
    Dark = 2
}
