using UnityEngine;

public class SettingBtn : MonoBehaviour
{
    public FlexibleAnimationController animationController;
    public BoxCollider2D closeUiView;
    /// <summary>
    /// Flips the panel, and the close collider follows its new state: it is enabled when the panel
    /// opens.
    /// </summary>
    public void TogglePanel()
    {
        bool currentState = animationController.GetAnimationState();
        animationController.SetAnimationState(!currentState);
        closeUiView.enabled = !currentState;
    }
}
