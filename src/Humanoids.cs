/// <summary>
/// Names are also model paths: "Humanoids/" + name + "Prefab".
/// </summary>
public enum Humanoids
{
    LittleMan,
    LittleLady,
    BigMan,
    BigLady
}
