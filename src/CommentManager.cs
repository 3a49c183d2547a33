/*
 * Drives two comment flows in the vote UI. During voting, the user opens an input field, which
 * swaps the send-comment and voting animations on the ButtonsVoteManager, and validating copies
 * the text into the VotePanel's own vote; the comment left by a highlighted user can also be
 * shown. Separately, comment requests for a subject arrive through AskComment. One request is
 * shown in a panel at a time while the rest wait in a first-in, first-out list without duplicates,
 * and validating sends the filled-in request to the server and moves on to the next.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommentManager : MonoBehaviour
{
    [Header("Buttons")]
    public ButtonsVoteManager buttonManager;

    [Header("Comment")]
    public TMP_InputField commentInputField;
    public GameObject userComment;

    [Header("Manager")]
    public VotePanel votePanel;

    [Header("Ask Comment")]
    public GameObject askCommentPanel;
    public TextMeshProUGUI askCommentSubjectTxt;
    public TMP_InputField askCommentInputField;
    /// <summary>
    /// Request currently shown in the ask panel; it is set by ShowAskComment and filled in by
    /// ValidateAskComment.
    /// </summary>
    AskingComment currentAskingComment;
    public List<AskingComment> waitListAskComment = new();

    #region Comment (voting)

    #region InputField (show/validate)
    /// <summary>
    /// Permet de masquer le GameObject.
    /// </summary>
    public void ToggleGameObject(bool state) {
        commentInputField.gameObject.SetActive(state);
    }

    public void ToggleUserComment(bool state) {
        userComment.SetActive(state);
    }

    public void ShowCommentInput() {
        // Ignored while the voting animation still plays, so a toggle cannot start mid-animation;
        // the validate button starts enabled only if text from an earlier edit remains in the
        // field.
        if (buttonManager.animationControllerVoting.IsPlaying()) return;
        ToggleGameObject(true);
        buttonManager.animationControllerSendComment.SetAnimationState(true);
        buttonManager.animationControllerVoting.SetAnimationState(false);
        buttonManager.SetInteractValidateCommentBtn(commentInputField.text.Length > 0);
    }
    public void HideCommentInput() {
        if (buttonManager.animationControllerSendComment.IsPlaying()) return;
        ToggleGameObject(false);
        buttonManager.animationControllerSendComment.SetAnimationState(false);
        buttonManager.animationControllerVoting.SetAnimationState(true);
    }

    public void ValidateComment() {
        if (buttonManager.animationControllerSendComment.IsPlaying()) return;
        // Nothing is sent here; the text is only stored on the local vote.
        votePanel.myVote.comment = commentInputField.text;
        HideCommentInput();
    }

    public void ResetComment() {
        commentInputField.text = "";
    }
    #endregion

    #region Input

    public void OnCommentInputFieldChange() {
        buttonManager.validateCommentBtn.interactable = commentInputField.text.Length > 0;
    }

    #endregion

    public void ShowUserComment() {
        if (buttonManager.animationControllerShowComment.IsPlaying()) return;
        // The id comes from the bubble highlighted last, and the text shown is the comment on that
        // user's vote in the shared vote list.
        int id = votePanel.userBubbleManager.FindLastHighlight().id;
        ToggleUserComment(true);
        userComment.GetComponentInChildren<TextMeshProUGUI>().text = votePanel.voteManager.voteManagerData.votes.Find(x => x.idUser == id).comment;
    }
    #endregion

    #region Comment (Ask)

    public void AskComment(AskingComment newAskingComment) {
        // A request counts as a duplicate when both idSubject and remakePhase match the shown one
        // or a queued one, and duplicates are dropped silently.
        if (askCommentPanel.activeSelf) {
            if (currentAskingComment.idSubject == newAskingComment.idSubject && currentAskingComment.remakePhase == newAskingComment.remakePhase) // si on essaie d'ajouter la meme question que la question active
                return;
            foreach (var ac in waitListAskComment) {                                                                                       // sinon on verifie si la question existe déjà dans la liste
                if (ac.idSubject == newAskingComment.idSubject && ac.remakePhase == newAskingComment.remakePhase)
                    return;
            }
            waitListAskComment.Add(newAskingComment);                                                                                      // si on la trouve pas on l'ajoute
        }
        else {
            ShowAskComment(newAskingComment);
        }
    }

    public void ShowAskComment(AskingComment newAskingComment) {
        currentAskingComment = newAskingComment;
        Subject currentSubject = votePanel.voteManager.voteManagerData.subjects.Find(x => x.id == currentAskingComment.idSubject);
        askCommentPanel.SetActive(true);
        askCommentInputField.text = "";
        askCommentSubjectTxt.text = $"Commentaire sur : {currentSubject.name}";
    }

    public void ValidateAskComment() {
        // The whole request, comment included, is serialised with JsonUtility and sent as a
        // sendComment request.
        currentAskingComment.comment = askCommentInputField.text;
        votePanel.voteManager.wsClient.CreateRequest("sendComment", JsonUtility.ToJson(currentAskingComment));
        // The queue head is shown before it is removed, so requests come out in arrival order;
        // with an empty queue the panel closes.
        if (waitListAskComment.Count > 0) {
            ShowAskComment(waitListAskComment[0]);
            waitListAskComment.RemoveAt(0);
        }
        else {
            askCommentPanel.SetActive(false);
        }
    }
    #endregion
}
