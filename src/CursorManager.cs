using UnityEngine;

/// <summary>
/// Keeps which pointer image is shown.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public int currentCursor;

    public void SetCursor(int index)
    {
        currentCursor = index;
    }
}
