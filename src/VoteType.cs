/// <summary>
/// One subject after the other (OBO) or all subjects at once (ALL); parsed by name.
/// </summary>
public enum VoteType
{
    OBO,
    ALL
}
