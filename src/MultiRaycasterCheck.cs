using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells whether a screen point lies on one of the shown UI panels, so that the board under it is
/// left alone.
/// </summary>
public class MultiRaycasterCheck : MonoBehaviour
{
    public List<RectTransform> uiAreas = new List<RectTransform>();

    public bool IsPointerOverAnyUI(Vector2 screenPosition)
    {
        foreach (RectTransform area in uiAreas)
        {
            if (area && area.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(area, screenPosition, null))
            {
                return true;
            }
        }
        return false;
    }
}
