/// <summary>
/// The vote models a session can run; the server sends them by number.
/// </summary>
public enum VoteModelType
{
    KANO,
    SWOT,
    POID_TOP,
    YN
}
