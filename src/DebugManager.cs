using UnityEngine;

/// <summary>
/// The board's debug panel.
/// </summary>
public class DebugManager : MonoBehaviour
{
}
