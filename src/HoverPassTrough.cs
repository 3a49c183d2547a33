using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets a drag that starts on a comment scroll the list that holds it.
/// </summary>
public class HoverPassTrough : MonoBehaviour, IDragHandler
{
    private ScrollRectEx scrollRect;

    public void SetScrollRect(ScrollRectEx value)
    {
        scrollRect = value;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (scrollRect && scrollRect.content)
        {
            scrollRect.content.anchoredPosition += new Vector2(0, eventData.delta.y);
        }
    }
}
