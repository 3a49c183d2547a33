using UnityEngine;

/// <summary>
/// Central access point to the vote components and shared helpers of the voting flow.
/// </summary>
public class VoteManager : MonoBehaviour
{
    public VotePhase votePhase;

    public VoteManager_Data voteManagerData;

    public VoteTool voteTool;

    public SubjectSelector subjectSelector;

    public ModelPicker modelPicker;

    public WaitingRoom waitingRoom;

    public VotePanel votePanel;

    public VoteViewerCollector voteViewerCollector;

    public WS_Client wsClient;

    public GameManager gameManager;

    public FlexibleAnimationController animationControllerBackground;

    public CameraController cameraController;

    /// <summary>
    /// Resets every animation controller used by the vote panels and buttons.
    /// </summary>
    public void Reset()
    {
        // Every panel and button animation goes back to its initial state, used before (re)joining
        // a vote.
        this.modelPicker.animationController.Reset();
        this.waitingRoom.animationControllerHide.Reset();
        this.waitingRoom.animationControllerShow.Reset();
        this.votePanel.animationController.Reset();
        this.votePhase.buttonManager.animationControllerVoting.Reset();
        this.votePhase.buttonManager.animationControllerSendComment.Reset();
        this.votePhase.buttonManager.animationControllerAskComment.Reset();
        this.votePhase.buttonManager.animationControllerShowComment.Reset();
        this.votePhase.buttonManager.animationControllerResult.Reset();
        this.votePhase.buttonManager.animationControllerEnd.Reset();
    }

    /// <summary>
    /// Enables or disables camera interaction depending on the given state value.
    /// </summary>
    /// <param name="value">"True" disables interaction, any other value enables it.</param>
    public void SetStatePlayerMovement(string value)
    {
        Debug.Log("SetStatePlayerMovement: " + value);
        // Only the exact string "True" disables interaction; any other value, "true" included,
        // enables it.
        this.cameraController.SetAllInteraction(value != "True");
    }
}
