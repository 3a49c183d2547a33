/// <summary>
/// The phases a vote room goes through.
/// </summary>
public enum VoteTime
{
    CLOSE,
    WAIT_ROOM,
    VOTING,
    RESULT,
    END
}
