/// <summary>
/// Four round states; None is 0, so it is the value of an unset field.
/// </summary>
public enum RoundState
{
    None,
    StartRound,
    InRound,
    EndRound
}
