/// <summary>
/// A lobby widget waiting for its background photo.
/// </summary>
public class BrainstormAndimageID
{
    public BrainstormInfo brainstormInfo;
    public string imageID;
}
