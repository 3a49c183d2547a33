using UnityEngine;

/// <summary>
/// Holds the board's shared panels.
/// </summary>
public class ViewManager : MonoBehaviour
{
    public GameObject anonymousCanvas;
}
