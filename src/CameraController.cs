using UnityEngine;

/// <summary>
/// Says whether the board's camera may move, zoom and be interacted with, keeps it inside the
/// board and carries it along when a dragged object nears the screen's edge.
/// </summary>
public class CameraController : MonoBehaviour
{
    public MultiRaycasterCheck raycasterCheck;
    public NotePanel notePanel;

    public float minZoom = 2f;
    public float maxZoom = 15f;
    public Vector2 boardMin = new Vector2(-50f, -50f);
    public Vector2 boardMax = new Vector2(50f, 50f);
    public float edgeSpeed = 5f;

    private bool canMove = true;
    private bool canZoom = true;
    private bool canInteract = true;

    public void SetAllMovement(bool value)
    {
        canMove = value;
        canZoom = value;
    }

    public void SetAllInteraction(bool value)
    {
        SetAllMovement(value);
        canInteract = value;
    }

    public void SetCanInteract(bool value) { canInteract = value; }
    public void SetCanMove(bool value) { canMove = value; }
    public bool GetCanInteract() { return canInteract; }
    public bool GetCanMove() { return canMove; }
    public bool GetCanZoom() { return canZoom; }

    /// <summary>
    /// Keeps the whole view inside the board.
    /// </summary>
    public Vector3 ClampCamera(Vector3 position)
    {
        Camera cam = GetComponent<Camera>();
        float height = cam.orthographicSize;
        float width = height * Screen.width / Screen.height;
        float x = Mathf.Clamp(position.x, Mathf.Min(boardMin.x + width, 0), Mathf.Max(boardMax.x - width, 0));
        float y = Mathf.Clamp(position.y, Mathf.Min(boardMin.y + height, 0), Mathf.Max(boardMax.y - height, 0));
        return new Vector3(x, y, position.z);
    }

    /// <summary>
    /// Moves the camera toward the pointer while it is near an edge of the screen.
    /// </summary>
    public void MoveCamWithObject()
    {
        Vector3 pointer = Input.mousePosition;
        Vector3 direction = new Vector3(pointer.x - Screen.width / 2f, pointer.y - Screen.height / 2f, 0).normalized;
        transform.position = ClampCamera(transform.position + direction * edgeSpeed * Time.deltaTime);
        UpdatePanels();
    }

    public void UpdatePanels()
    {
        if (notePanel && notePanel.gameObject.activeInHierarchy)
        {
            notePanel.UpdatePositionPanel();
        }
    }
}
