/// <summary>
/// Brainstorm status; the server's status id is one higher than the value here.
/// </summary>
public enum BrainstormStatus
{
    Wait,
    Started,
    Paused,
    Cancel
}
