/*
 * Builds the camera's input actions in code. The primary pointer has a contact button and a
 * position, and the mouse drives both. A second touch has its own contact and position for
 * pinching. Enable and Disable switch all four actions together, and nothing can be read until
 * Enable has run.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The camera's input actions: one finger (or the mouse) to move, two fingers to zoom.
/// </summary>
public class CameraControls
{
    public MoveActions Move { get; } = new MoveActions();
    public ZoomActions Zoom { get; } = new ZoomActions();

    public void Enable()
    {
        Move.PrimaryTouchContact.Enable();
        Zoom.SecondaryTouchContact.Enable();
        Zoom.PrimaryFingerPosition.Enable();
        Zoom.SecondaryFingerPosition.Enable();
    }

    public void Disable()
    {
        Move.PrimaryTouchContact.Disable();
        Zoom.SecondaryTouchContact.Disable();
        Zoom.PrimaryFingerPosition.Disable();
        Zoom.SecondaryFingerPosition.Disable();
    }

    public class MoveActions
    {
        /// <summary>
        /// The mouse's left button also counts as a primary contact, so the board can be dragged on
        /// a desktop.
        /// </summary>
        public InputAction PrimaryTouchContact { get; } = Bound("PrimaryTouchContact", InputActionType.Button, "<Touchscreen>/primaryTouch/press", "<Mouse>/leftButton");
    }

    public class ZoomActions
    {
        /// <summary>
        /// Only a touchscreen's second touch is bound, so pinch zoom has no mouse equivalent here.
        /// </summary>
        public InputAction SecondaryTouchContact { get; } = Bound("SecondaryTouchContact", InputActionType.Button, "<Touchscreen>/touch1/press");
        public InputAction PrimaryFingerPosition { get; } = Bound("PrimaryFingerPosition", InputActionType.Value, "<Touchscreen>/primaryTouch/position", "<Mouse>/position");
        public InputAction SecondaryFingerPosition { get; } = Bound("SecondaryFingerPosition", InputActionType.Value, "<Touchscreen>/touch1/position");
    }

    /// <summary>
    /// The first path becomes the action's main binding and each further path an extra binding, so
    /// at least one path is needed.
    /// </summary>
    private static InputAction Bound(string name, InputActionType type, params string[] paths)
    {
        InputAction action = new InputAction(name, type, paths[0]);
        for (int i = 1; i < paths.Length; i++)
        {
            action.AddBinding(paths[i]);
        }
        return action;
    }
}
