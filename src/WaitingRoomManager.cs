using UnityEngine;

/// <summary>
/// The lobby's waiting room panel.
/// </summary>
public class WaitingRoomManager : MonoBehaviour
{
}
