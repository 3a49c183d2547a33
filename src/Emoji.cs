using System;

/// <summary>
/// One entry of the emoji data file.
/// </summary>
[Serializable]
public class Emoji
{
    public string unified;
    public int sort_order;
    public string category;
}
