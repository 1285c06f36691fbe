/// <summary>
/// Names are also the mixer's exposed volume parameters: name + "Volume".
/// </summary>
public enum AudioGroupEnum
{
    SoundEffects,
    UI,
    Music
}
