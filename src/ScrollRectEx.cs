using UnityEngine.UI;

/// <summary>
/// The lobby's scroll views; HoverPassTrough hands them the drags that start on their items.
/// </summary>
public class ScrollRectEx : ScrollRect
{
}
