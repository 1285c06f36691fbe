/// <summary>
/// What RoundInstance does in co-op with a pusher, per player count: remove it, give it to a
/// player, or copy it for a player.
/// </summary>
public enum CoopBehaviour
{
    Destroy,
    AssignLeftPlayer1,
    AssignLeftPlayer2,
    AssignLeftPlayer3,
    AssignLeftPlayer4,
    AssignRightPlayer1,
    AssignRightPlayer2,
    AssignRightPlayer3,
    AssignRightPlayer4,
    DuplicateLeftPlayer1,
    DuplicateLeftPlayer2,
    DuplicateLeftPlayer3,
    DuplicateLeftPlayer4,
    DuplicateRightPlayer1,
    DuplicateRightPlayer2,
    DuplicateRightPlayer3,
    DuplicateRightPlayer4
}
