/*
 * Places the shared note settings panel on screen over the selected note's world anchor, scaled to
 * zoom and kept inside the screen.
 */
using UnityEngine;

public class NotePanel : MonoBehaviour
{
    public GameObject noteSettings;
    [SerializeField]
    private GameObject reactionBackground;

    public GameObject reactionPanel;
    public GameObject actualNote;
    public ReactionUserList reactionUserList;
    [SerializeField] private RectTransform headerTransform;
    public DebugManager debugManager;
    public Transform WorldAnchor;

    [SerializeField] private Camera Camera;
    [SerializeField] private RectTransform RectTransform;
    [SerializeField] private Canvas ParentCanvas;

    void Awake()
    {
    }

    public void UpdatePositionPanel()
    {
        if (WorldAnchor != null && Camera != null)
        {
            // Anchor height follows zoom. An orthographicSize of 1 gives 0.6, 15 gives 1.4 and 8
            // gives 1.0, and sizes beyond that range are clamped.
            float tAnchorY = Mathf.InverseLerp(1, 15, Camera.orthographicSize);
            float LAnchorY = Mathf.Lerp(0.6f, 1.4f, tAnchorY);
            WorldAnchor.localPosition = new Vector3(WorldAnchor.localPosition.x, LAnchorY, WorldAnchor.localPosition.z);


            // World anchor to screen point, then to canvas-local point, then back to a world
            // position for the panel.
            Vector2 ViewportPosition = Camera.WorldToScreenPoint(WorldAnchor.position);
            Vector2 WorldObject_ScreenPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ParentCanvas.transform as RectTransform, ViewportPosition, ParentCanvas.worldCamera, out WorldObject_ScreenPosition);
            RectTransform.position = ParentCanvas.transform.TransformPoint(WorldObject_ScreenPosition);
            // Keeps the panel on screen below the header. The side and top margins are wider while
            // the reaction background is shown.
            RectTransform.position = new Vector3(Mathf.Clamp(RectTransform.position.x, reactionBackground.activeSelf ? 200 : 100, reactionBackground.activeSelf ? Screen.width - 200 : Screen.width - 100), Mathf.Clamp(RectTransform.position.y, 50, reactionBackground.activeSelf ? Screen.height - headerTransform.rect.height - 50 : Screen.height - headerTransform.rect.height));
        }
    }
}
