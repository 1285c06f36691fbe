/// <summary>
/// Six camera modes; None is 0, so it is the value of an unset field.
/// </summary>
public enum GameCameraMode
{
    None,
    InRoundEnter,
    InRoundMain,
    InRoundNearTarget,
    EndRound,
    EndGame
}
