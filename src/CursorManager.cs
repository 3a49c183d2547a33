using UnityEngine;

/// <summary>
/// Shows a pointer image by its index; the images are art this project does not hold, so none is
/// shown.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public void SetCursor(int index)
    {
    }
}
