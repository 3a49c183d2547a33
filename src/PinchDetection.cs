/*
 * Handles touch panning and two-finger pinch zoom for an orthographic camera. A first touch
 * outside the UI starts a coroutine that drags the camera each frame. A second touch stops the
 * drag and starts a zoom coroutine driven by the change in distance between the two fingers. Every
 * movement is clamped by CameraController, which then updates its panels. Each coroutine ends when
 * its finger lifts, or in the drag's case when CameraController stops allowing movement.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.InputSystem.LowLevel;
using ETouch = UnityEngine.InputSystem.EnhancedTouch.Touch;
using Touch = UnityEngine.InputSystem.EnhancedTouch.Touch;

public class PinchDetection : MonoBehaviour
{
    private CameraControls controls;
    private Coroutine moveCoroutine;
    private Coroutine zoomCoroutine;

    private Camera mainCamera;
    public CameraController cameraController;
    
    private Vector3 dragOrigin;

    public MultiRaycasterCheck raycasterCheck;

    private void Awake()
    {
        // Created in Awake so that OnEnable, which runs after Awake, has an action map to enable.
        controls = new CameraControls();

        mainCamera = Camera.main;
    }

    private void OnEnable()
    {
        controls.Enable();
    }

    private void OnDisable()
    {
        controls.Disable();
    }

    private void Start()
    {
        controls.Move.PrimaryTouchContact.started += _ => MoveStart();
        controls.Move.PrimaryTouchContact.canceled += _ => MoveEnd();

        controls.Zoom.SecondaryTouchContact.started += _ => ZoomStart();
        controls.Zoom.SecondaryTouchContact.canceled += _ => ZoomEnd();
    }


    private void MoveStart()
    {
        if (!cameraController.GetCanMove())
        {
            return;
        }
        
        // The primary finger position is read from the Zoom map, and the same action is used for
        // dragging.
        Vector2 fingerPosition = controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>();
        
        // A touch that starts over any UI raycaster does not pan the camera.
        if (raycasterCheck.IsPointerOverAnyUI(fingerPosition))
        {
            return;
        }
        else
        {
            dragOrigin = mainCamera.ScreenToWorldPoint(controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>());
        
            moveCoroutine = StartCoroutine(MoveDetection());
        }
    }

    private void MoveEnd()
    {
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }
    }

    private IEnumerator MoveDetection()
    {
        while (cameraController.GetCanMove())
        {
            // The world point under the finger at the start, minus the one under it now. Adding
            // this to the camera keeps the grabbed point under the finger: dragging right shifts
            // the camera left.
            Vector3 difference = dragOrigin - mainCamera.ScreenToWorldPoint(controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>());

            mainCamera.transform.position = cameraController.ClampCamera(mainCamera.transform.position + difference);
            cameraController.UpdatePanels();

            yield return null;
        }
    }


    private void ZoomStart()
    {
        if (!cameraController.GetCanZoom())
        {
            return;
        }

        // A second finger ends the drag. The drag does not resume after the pinch until a new
        // primary contact starts.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }

        zoomCoroutine = StartCoroutine(ZoomDetection());
    }

    private void ZoomEnd()
    {
        if (zoomCoroutine != null)
        {
            StopCoroutine(zoomCoroutine);
        }
    }

    private IEnumerator ZoomDetection()
    {
        float previousDistance = 0f;
        float distance = 0f;
        float previousSpeed = 0f;
        float zoomSpeedFactor = 0.1f;

        // Finger distance is counted in whole tens of pixels, so 237 px becomes 23 and small
        // jitter is ignored.
        distance = Mathf.Floor(Vector2.Distance(controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>(), controls.Zoom.SecondaryFingerPosition.ReadValue<Vector2>()) / 10);

        previousDistance = distance;

        while (true)
        {
            distance = Mathf.Floor(Vector2.Distance(controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>(), controls.Zoom.SecondaryFingerPosition.ReadValue<Vector2>()) / 10);

            // The change in those units per second.
            float deltaDistance = Mathf.Abs(distance - previousDistance) / Time.deltaTime;

            // At 50 fps the blend factor is 0.02 × 5 = 0.1, so the speed moves a tenth of the way
            // toward the new rate, then is divided by 8.
            float zoomSpeed = Mathf.Lerp(previousSpeed, deltaDistance, Time.deltaTime * 5) / 8;
            
            if (distance > previousDistance || distance < previousDistance)
            {
                // Spreading the fingers makes previousDistance - distance negative, so the
                // orthographic size shrinks and the view zooms in.
                float direction = Mathf.Sign(previousDistance - distance);
                // The speed is capped at 20, and with the 0.1 factor the size changes by at most 2
                // units per frame.
                float newSize = mainCamera.orthographicSize + direction * Mathf.Clamp(zoomSpeed, 0f, 20f) * zoomSpeedFactor;

                mainCamera.orthographicSize = Mathf.Clamp(newSize, cameraController.minZoom, cameraController.maxZoom);
                // Changing the size changes the visible area, so the position is clamped again.
                mainCamera.transform.position = cameraController.ClampCamera(mainCamera.transform.position);
                
                cameraController.UpdatePanels();
            }

            previousDistance = distance;
            previousSpeed = deltaDistance;

            yield return null;
        }
    }
}
