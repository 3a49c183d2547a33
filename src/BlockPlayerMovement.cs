/*
 * Freezes all camera movement while this object is active and restores it on disable, turning the
 * close-UI collider on when enabled.
 */
using UnityEngine;

public class BlockPlayerMovement : MonoBehaviour
{
    public CameraController cameraController;
    
    public BoxCollider2D closeUICollider;

    void OnEnable()
    {
        if (!closeUICollider.enabled)
        {
            closeUICollider.enabled = true;
        }
        cameraController.SetAllMovement(false);
    }

    void OnDisable()
    {
        cameraController.SetAllMovement(true);
    }
}
