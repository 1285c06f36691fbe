/// <summary>
/// Two menu transitions; none is 0 and is the default for an unset field.
/// </summary>
public enum MenuTransition
{
    none,
    slide
}
