/// <summary>
/// Seven game states in order; None is 0, so it is the value of an unset field.
/// </summary>
public enum GameState
{
    None,
    Loading,
    StartGame,
    StartRound,
    InRound,
    EndRound,
    EndGame
}
