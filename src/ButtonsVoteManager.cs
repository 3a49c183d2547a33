/*
 * Holds the vote panel's six animation controllers and five buttons. It lets callers stop each
 * button from taking clicks, or hide the ask-comment button entirely.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The vote panel's buttons and the animations that bring them in and out.
/// </summary>
public class ButtonsVoteManager : MonoBehaviour
{
    /// <summary>
    /// This class never starts or stops these controllers; it only holds the references.
    /// </summary>
    public FlexibleAnimationController animationControllerVoting;
    public FlexibleAnimationController animationControllerSendComment;
    public FlexibleAnimationController animationControllerAskComment;
    public FlexibleAnimationController animationControllerShowComment;
    public FlexibleAnimationController animationControllerResult;
    public FlexibleAnimationController animationControllerEnd;

    public Button validateVoteBtn;
    public Button addCommentBtn;
    public Button validateCommentBtn;
    public Button askCommentBtn;
    public Button showCommentBtn;

    /// <summary>
    /// Each SetInteract method only changes whether the button accepts clicks, and the button stays
    /// visible and greyed.
    /// </summary>
    public void SetInteractShowCommentBtn(bool value)
    {
        showCommentBtn.interactable = value;
    }

    public void SetInteractAskCommentBtn(bool value)
    {
        askCommentBtn.interactable = value;
    }

    public void SetInteractValidateVoteBtn(bool value)
    {
        validateVoteBtn.interactable = value;
    }

    public void SetInteractAddCommentBtn(bool value)
    {
        addCommentBtn.interactable = value;
    }

    public void SetInteractValidateCommentBtn(bool value)
    {
        validateCommentBtn.interactable = value;
    }

    /// <summary>
    /// Unlike SetInteractAskCommentBtn, this shows or hides the whole button object. While hidden
    /// it neither draws nor takes clicks, whatever its interactable flag says.
    /// </summary>
    public void ToggleAskCommentBtn(bool value)
    {
        askCommentBtn.gameObject.SetActive(value);
    }
}
