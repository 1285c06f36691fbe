/// <summary>
/// Names are also the textures under CharacterClothesTexture/. Four players each need a colour of
/// their own.
/// </summary>
public enum TeamColor
{
    White,
    Red,
    Blue,
    Green,
    Yellow
}
