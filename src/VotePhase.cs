/*
 * Steps the local client through a vote's states: waiting room, voting, results, remake, next
 * subject and end. Room data from the server enters through ManageRoomVoteData, which copies the
 * settings into voteManager.voteManagerData and calls the method for that state. Each state method
 * sets voteTime, switches button animations and calls VotePanel for the view. Phase.votePhase
 * indexes voteManagerData.subjects, so the phase must be set before a subject is read. User
 * actions such as join, leave, cancel and state change go out as wsClient requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VotePhase : MonoBehaviour
{
    [Header("Vote Time")]
    public VoteTime voteTime = VoteTime.CLOSE;

    [Header("UI")]
    public GameObject modelSelectionObj;
    public GameObject waitRoomObj;
    public GameObject votePanelObj;
    public GameObject notifJoinObj;

    [Header("Manager")]
    public VoteManager voteManager;

    [Header("Server")]

    [Header("User")]

    [Header("Buttons")]
    public ButtonsVoteManager buttonManager;
    public Button openVoteToolBtn;

    void Start()
    {
        // GameManager is found once at start; later code reads idMember, userName and userRole
        // through voteManager.gameManager.
        voteManager.gameManager = FindObjectOfType<GameManager>();
        // Only a user whose role allows voting can open the vote tool.
        SetInteractOpenVoteToolBtn(voteManager.gameManager.userRole.vote);
    }

    public void ManageRoomVoteData<T>(RoomVoteData<T> data) where T : Vote
    {
        // In the waiting room every client stores the settings and sees the join notice, without
        // any participant check.
        if (data.stateVote == "waitingRoom")
        {
            voteManager.voteManagerData.SetTypeVote(data.voteType);
            voteManager.voteManagerData.SetModelVote(data.modelType);
            voteManager.voteManagerData.SetSubject(data.subjects);
            voteManager.votePanel.timerDuration = data.timerMax;
            voteManager.voteManagerData.idVoteViewer = data.idVoteViewer;
            ShowNotifJoinVote();
        }
        // Check if user is invite
        else if (data.participants.Find(x => x.id == int.Parse(voteManager.gameManager.idMember)) != null)
        {
            // Reached only when the local user's id is in participants; here the full state is
            // restored, including timerAct copied into timeLeft.
            voteManager.voteManagerData.SetTypeVote(data.voteType);
            voteManager.voteManagerData.SetModelVote(data.modelType);
            voteManager.voteManagerData.SetSubject(data.subjects);
            voteManager.votePanel.timerDuration = data.timerMax;
            voteManager.votePanel.timeLeft = data.timerAct;
            voteManager.voteManagerData.idVoteViewer = data.idVoteViewer;

            voteManager.waitingRoom.SetParticipants(data.participants);

            // Set before the state switch, because StartVotePhase indexes subjects with votePhase.
            voteManager.voteManagerData.SetPhase(data.phase.votePhase, data.phase.remakeVotePhase);

            // Built before the state switch, because StartVotePhase, ShowResults and EndPhase draw
            // through the template InitializeVote creates.
            voteManager.votePanel.InitializeVote(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants);

            // Set UI state
            voteManager.animationControllerBackground.SetAnimationState(true, voteManager.SetStatePlayerMovement);
            voteManager.modelPicker.animationController.SetAnimationState(true);
            voteManager.votePanel.animationController.SetAnimationState(true);

            // Choose state start of vote
            // waitingRoom, voting, result, remake, next, end
            switch (data.stateVote)
            {
                case "voting":
                    StartVotePhase();
                    break;
                case "result":
                    voteManager.voteManagerData.SetVotes(data.votes);
                    StartResultVotePhase();
                    break;
                // remake and next reuse StartVotePhase, since the phase received with the room
                // already gives the subject and round.
                case "remake":
                    StartVotePhase();
                    break;
                case "next":
                    StartVotePhase();
                    break;
                case "end":
                    voteManager.voteManagerData.SetResults(data.results);
                    EndPhase();
                    break;
            }
        }

        // Runs for every state, whether or not the user participates: a closed room offers Start
        // in the vote tool, and any other state offers Cancel with the room title.
        if (data.stateVote == "close")
        {
            voteManager.voteTool.ChangeMode(VoteTool.Mode.Start, "");
        }
        else
        {
            voteManager.voteTool.ChangeMode(VoteTool.Mode.Cancel, data.title);
        }
    }

    public void SetInteractOpenVoteToolBtn(bool state)
    {
        openVoteToolBtn.interactable = state;
    }

    public void ShowModelPicker()
    {
        // Sync on loader server
        voteManager.animationControllerBackground.SetAnimationState(true, voteManager.SetStatePlayerMovement);
    }

    public void CancelVote()
    {
        voteManager.wsClient.CreateRequest("cancelVote", "");
    }

    public void UnshowAllPanel()
    {
        voteManager.animationControllerBackground.SetAnimationState(false, voteManager.SetStatePlayerMovement);
    }

    public void JoinVote()
    {
        // Sends the local user's id, parsed from the member id string, and name; LeaveVote sends
        // the same pair to be removed.
        VoteParticipant voteParticipant = new VoteParticipant
        {
            id = int.Parse(voteManager.gameManager.idMember),
            name = voteManager.gameManager.userName
        };

        voteManager.wsClient.CreateRequest("addVoteParticipant", JsonUtility.ToJson(voteParticipant));
    }

    public void LeaveVote()
    {
        VoteParticipant voteParticipant = new VoteParticipant
        {
            id = int.Parse(voteManager.gameManager.idMember),
            name = voteManager.gameManager.userName
        };

        voteManager.wsClient.CreateRequest("removeVoteParticipant", JsonUtility.ToJson(voteParticipant));
    }

    #region Waiting Room
    public void CloseWaitingVoteRoom()
    {
        voteTime = VoteTime.CLOSE;
        
        voteManager.animationControllerBackground.SetAnimationState(false, voteManager.SetStatePlayerMovement);

        notifJoinObj.SetActive(false);
    }

    public void ShowWaitingRoom()
    {
        Debug.Log("Show waiting room");
        // Users without the vote role get participant buttons; the others get organizer buttons.
        if (!voteManager.gameManager.userRole.vote)
        {
            voteManager.waitingRoom.TurnOnButtonUser();
        }
        else
        {
            voteManager.waitingRoom.TurnOnButtonOrganisator();
        }

        voteTime = VoteTime.WAIT_ROOM;

        voteManager.modelPicker.animationController.SetAnimationState(true);
        voteManager.waitingRoom.animationControllerShow.SetAnimationState(true);
    }

    public void ShowNotifJoinVote()
    {
        notifJoinObj.SetActive(true);
    }
    #endregion

    public void ChangeVoteState(string voteState)
    {
        // A click while the result button animation plays sends nothing.
        if (buttonManager.animationControllerResult.IsPlaying())
        {
            return;
        }
        VoteState state = new VoteState
        {
            stateVote = voteState
        };

        voteManager.wsClient.CreateRequest("changeVoteState", JsonUtility.ToJson(state));
    }

    #region Vote State

    #region Vote Phase
    public void StartVotePhase()
    {
        // subjects is indexed by phase.votePhase, so the phase must lie within 0 to subjects.Count
        // - 1, or the index throws.
        Debug.Log("Start Vote Phase, subject: " + voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase].name);
        voteTime = VoteTime.VOTING;

        voteManager.waitingRoom.animationControllerHide.SetAnimationState(true);
        voteManager.votePanel.animationController.SetAnimationState(true);
        buttonManager.animationControllerVoting.SetAnimationState(true);

        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.ToggleDdSubject(false);

        voteManager.votePanel.HideUserScroll();
        // The still-voting counter restarts at 0 out of the participant count.
        voteManager.votePanel.SetStillVotingText(0);

        voteManager.votePanel.SetSubjectText(voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase].name);
        voteManager.votePanel.currentSubject = voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase];

        voteManager.votePanel.StartTimer();

        // YN shows the subject in its own box and hides the voting button; every other model shows
        // that button.
        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }
    #endregion

    #region Result Phase
    public void StartResultVotePhase()
    {
        voteTime = VoteTime.RESULT;

        // Stop timer
        voteManager.votePanel.StopTimer();

        buttonManager.animationControllerVoting.SetAnimationState(false);
        buttonManager.animationControllerShowComment.SetAnimationState(true);
        // The show-comment and ask-comment buttons start locked.
        buttonManager.SetInteractShowCommentBtn(false);
        buttonManager.SetInteractAskCommentBtn(false);

        voteManager.votePanel.commentManager.HideCommentInput();

        voteManager.votePanel.ShowResults(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants, voteManager.voteManagerData.votes);

        // The ask-comment and result buttons appear only for a role allowed to run the vote.
        if (voteManager.gameManager.userRole.vote)
        {
            voteManager.votePanel.ToggleAdminButton(true);
        }
    }
    #endregion

    #region Restart Vote Vote
    public void UpdateVoteComment(AskingComment newComment)
    {
        if (voteTime == VoteTime.RESULT)
        {
            // The comment goes into the live votes found by user id; if no vote matches, Find
            // returns null and the assignment throws a NullReferenceException to the caller.
            voteManager.voteManagerData.votes.Find(x => x.idUser == newComment.idUser).comment = newComment.comment;
            voteManager.votePanel.userBubbleManager.ManageCommentIcon(newComment.idUser);
            // The show-comment button is enabled only when a bubble is highlighted and its comment
            // icon is active; with no highlight the value is false.
            buttonManager.SetInteractShowCommentBtn(voteManager.votePanel.userBubbleManager.FindLastHighlight()?.iconComment.activeSelf ?? false);
        }
        else if (voteTime == VoteTime.END)
        {
            try
            {
                // The results list is found by its first vote's subject id and remake round; with
                // no match FindIndex returns -1, indexing throws, and the catch logs it.
                int subjectIndex = voteManager.voteManagerData.results.FindIndex(
                    x => x[0].subject.id == newComment.idSubject && x[0].phase.remakeVotePhase == newComment.remakePhase);
                voteManager.voteManagerData.results[subjectIndex].Find(x => x.idUser == newComment.idUser).comment = newComment.comment;

                // The icon is refreshed only when the comment belongs to the result the panel is
                // showing.
                if (voteManager.votePanel.currentSubject.id == newComment.idSubject && voteManager.voteManagerData.phase.remakeVotePhase == newComment.remakePhase)
                {
                    voteManager.votePanel.userBubbleManager.ManageCommentIcon(newComment.idUser);
                    buttonManager.SetInteractShowCommentBtn(voteManager.votePanel.userBubbleManager.FindLastHighlight()?.iconComment.activeSelf ?? false);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                UserLogManager.Instance.AddLog($"error : {e}");
            }
        }
    }

    public void RestartVotePhase()
    {
        voteTime = VoteTime.VOTING;

        // Same subject, next round: phase (2, 0) becomes (2, 1).
        voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.phase.votePhase, voteManager.voteManagerData.phase.remakeVotePhase + 1);

        buttonManager.animationControllerShowComment.SetAnimationState(false);
        voteManager.votePanel.ToggleAdminButton(false);

        voteManager.votePanel.HideUserScroll();
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);
        voteManager.voteManagerData.votes.Clear();

        voteManager.votePanel.StartTimer();


        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }
    #endregion

    #region Next Vote
    public bool HasNextSubject()
    {
        // With 3 subjects, phase 1 gives 1 < 2 (true) and phase 2 gives false.
        return voteManager.voteManagerData.phase.votePhase < voteManager.voteManagerData.subjects.Count - 1;
    }

    public void NextVotePhase()
    {
        voteTime = VoteTime.VOTING;
        // Moves to the next subject and resets the round, e.g. (1, 2) becomes (2, 0); the subject
        // text and currentSubject then read the new index.
        voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.phase.votePhase + 1, 0);

        buttonManager.animationControllerVoting.SetAnimationState(true);
        buttonManager.animationControllerShowComment.SetAnimationState(false);

        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.HideUserScroll();

        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);

        voteManager.votePanel.SetSubjectText(voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase].name);
        voteManager.votePanel.currentSubject = voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase];
        voteManager.voteManagerData.votes.Clear();

        voteManager.votePanel.StartTimer();

        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }
    #endregion

    #region End Phase
    public void EndPhase()
    {
        voteTime = VoteTime.END;

        buttonManager.animationControllerEnd.SetAnimationState(true);
        buttonManager.animationControllerShowComment.SetAnimationState(true);

        voteManager.votePanel.ToggleAdminButton(false);

        // Hides the still-voting counter left from the last subject.
        voteManager.votePanel.stillVotingTxt.SetActive(false);


        buttonManager.SetInteractShowCommentBtn(false);
        buttonManager.SetInteractAskCommentBtn(false);

        if (voteManager.gameManager.userRole.vote)
        {
            buttonManager.animationControllerAskComment.SetAnimationState(true);
        }

        votePanelObj.SetActive(true);

        // Securite
        var subjectNames = new List<string>();
        // Empty lists are gathered first and removed after the loop, because removing from results
        // while enumerating it would throw.
        var termToRemove = new List<List<Vote>>();
        foreach (var term in voteManager.voteManagerData.results)
        {
            if (term.Count == 0)
            {
                termToRemove.Add(term);
                continue;
            }
            // Names are taken in results order, so dropdown index i matches results[i] in
            // ChangeResult.
            subjectNames.Add(term[0].subject.name);
        }
        foreach (var term in termToRemove)
        {
            voteManager.voteManagerData.results.Remove(term);
        }

        voteManager.votePanel.SetDropDown(subjectNames);
        voteManager.votePanel.ToggleDdSubject(true);

        voteManager.votePanel.SetSubjectText("");
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);

        // With no results left, nothing is drawn.
        if (voteManager.voteManagerData.results.Count > 0)
        {
            voteManager.votePanel.ShowResults(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants, voteManager.voteManagerData.results[0]);
            // votes shares the list object of results[0], so comments set later through votes also
            // update the result.
            voteManager.voteManagerData.votes = voteManager.voteManagerData.results[0];
            voteManager.votePanel.currentSubject = voteManager.voteManagerData.results[0][0].subject;
            voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.results[0][0].phase.votePhase, voteManager.voteManagerData.results[0][0].phase.remakeVotePhase);
        }
    }
    #endregion 

    #endregion
}
