/*
 * Lets a user drag a vote viewer by its parent RectTransform and sends each move as a
 * moveVoteViewer request. Begin drag records the pointer offset and marks the manager as moving.
 * During the drag, a position is sent only when it differs from the manager's stored position
 * after rounding. End drag clears the flag and sends the final position. Pointer down and up
 * disable and re-enable camera movement around the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteViewerMovement : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Written with JsonUtility here and read with JSON.NET by VoteViewerCollector.MoveVoteViewer.
    /// </summary>
    public class VoteViewerMovementData
    {
        public int id;
        public Vector2 position;
        public bool isMoving;

    }

    public RectTransform parentRectTransform;
    private Canvas canvas;
    private Vector2 offset;

    private CameraController cameraController;

    public VoteViewerManager voteViewerManager;
    private WS_Client wsClient;


    void Awake()
    {
        // The moved object is the parent, so this component sits on one of its children.
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        cameraController = FindObjectOfType<CameraController>();
        wsClient = FindObjectOfType<WS_Client>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(!cameraController.GetCanInteract()) return;
        Vector2 localPointerPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform, 
            eventData.position, 
            eventData.pressEventCamera, 
            out localPointerPosition))
        {
            // The offset keeps the grab point under the pointer: grabbing 10 units right of the
            // anchor gives offset (-10, 0).
            offset = parentRectTransform.anchoredPosition - localPointerPosition;

            // Anim afk
            voteViewerManager.isMoving = true;

            VoteViewerMovementData data = new VoteViewerMovementData();

            data.id = voteViewerManager.id;
            data.position = parentRectTransform.anchoredPosition;
            data.isMoving = voteViewerManager.isMoving;

            wsClient.CreateRequest("moveVoteViewer", JsonUtility.ToJson(data));

        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(!cameraController.GetCanInteract()) return;
        Vector2 localPointerPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform, 
            eventData.position, 
            eventData.pressEventCamera, 
            out localPointerPosition))
        {
            parentRectTransform.anchoredPosition = localPointerPosition + offset;

            // This class never writes voteViewerManager.position; the collector's MoveVoteViewer
            // sets it from incoming move data. Both sides are rounded to whole units, so sub-unit
            // jitter sends nothing.
            if(System.Math.Round(voteViewerManager.position.x, 0) != System.Math.Round(parentRectTransform.anchoredPosition.x, 0) || 
                System.Math.Round(voteViewerManager.position.y, 0) != System.Math.Round(parentRectTransform.anchoredPosition.y, 0))
            {
                VoteViewerMovementData data = new VoteViewerMovementData();

                data.id = voteViewerManager.id;
                data.position = parentRectTransform.anchoredPosition;
                data.isMoving = voteViewerManager.isMoving;

                wsClient.CreateRequest("moveVoteViewer", JsonUtility.ToJson(data));
            }
            
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(!cameraController.GetCanInteract()) return;
            // The final message carries isMoving false, so the last state sent clears the moving
            // flag.
            voteViewerManager.isMoving = false;

            VoteViewerMovementData data = new VoteViewerMovementData();

            data.id = voteViewerManager.id;
            data.position = parentRectTransform.anchoredPosition;
            data.isMoving = voteViewerManager.isMoving;

            wsClient.CreateRequest("moveVoteViewer", JsonUtility.ToJson(data));
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        // Stop movement or zoomm cam
        cameraController.SetAllMovement(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // On active camera controller
        cameraController.SetAllMovement(true);
    }
}
