using TMPro;
using UnityEngine;

/// <summary>
/// The board's debug text.
/// </summary>
public class DebugManager : MonoBehaviour
{
    public TextMeshProUGUI debugText;
}
