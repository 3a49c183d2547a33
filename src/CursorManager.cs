using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the pointer images and which one is shown.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public List<Texture2D> cursors = new List<Texture2D>();
    public int currentCursor;

    public void SetCursor(int index)
    {
        currentCursor = index;
    }
}
