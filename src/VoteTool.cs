/*
 * Drives a vote tool panel whose single button starts or cancels a vote, depending on the current
 * mode. ChangeMode sets the mode, the button label and the title together. OnClick dispatches on
 * that mode: starting disables camera interaction, resets the VoteManager, opens subject selection
 * and toggles the panel, while cancelling hands off to the vote phase.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VoteTool : MonoBehaviour
{
    public enum Mode
    {
        Start,
        Cancel
    }

    public Mode mode = Mode.Start;


    public Button startCancelBtn;
    public Button openVoteToolBtn;
    public GameObject menuDesactiveButton;

    public TextMeshProUGUI titleVote;

    public VoteManager voteManager;
    public FlexibleAnimationController animationController;
    public CameraController cameraController;

    private bool isVisible;

    
    public void SetVisibleVoteTool(bool state){
        gameObject.SetActive(state);
    }

    public void ToggleVisibleVoteTool()
    {
        // isVisible starts false, so the first toggle shows the panel; the animation and the
        // blocking menu button both follow the same flag.
        isVisible = !isVisible;
        
        // Animation
        animationController.SetAnimationState(isVisible);

        menuDesactiveButton.SetActive(isVisible);
    }
    public void SetInteractableOpenVoteToolButton(bool state){
        this.openVoteToolBtn.interactable = state;
    }

    public void ChangeMode(Mode a_mode, string a_title)
    {
        this.mode = a_mode;
        // The label is built from the enum name, so Mode.Cancel shows "Cancel Vote".
        this.startCancelBtn.GetComponentInChildren<TextMeshProUGUI>().text = this.mode.ToString() + " Vote";
        this.titleVote.text = a_title;
    }

    public void OnClick()
    {
        if(mode == Mode.Start){
            cameraController.SetCanInteract(false);
            // reset sate & select Subject
            voteManager.Reset();
            voteManager.subjectSelector.ToggleSelectSubject(true);
            ToggleVisibleVoteTool();
        }
        else if(mode == Mode.Cancel){
            // On annule le vote
            voteManager.votePhase.CancelVote();
        }
    }



}
