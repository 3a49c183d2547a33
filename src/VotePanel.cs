/*
 * Builds and runs the on-screen vote for the local user. InitializeVote swaps in the template
 * prefab for the vote model and creates an empty Vote of the matching subclass, and ValidVote
 * sends the user's choice as a "newVote" request. Results are drawn later through that same
 * template. VotePhase calls in at each state change, and the panel reads and writes the shared
 * round data on voteManager.voteManagerData (phase, votes, results, participants). A one-second
 * countdown coroutine raises a flag on each tick, and Update turns the flag into a request
 * carrying the remaining time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class VotePanel : MonoBehaviour
{
    [Header("Vote")]
    public List<Categorie> categories = new List<Categorie>();
    /// <summary>
    /// Set true by ValidVote and back to false by InitializeVote and ResetVote.
    /// </summary>
    public bool hasVoted = false;
    /// <summary>
    /// Its concrete type is set by InitializeVote from the model (PositionVote, MultipleVote,
    /// SingleVote or BoolVote), and ResetVote relies on that type to clear voteData.
    /// </summary>
    public Vote myVote;
    public Subject currentSubject;

    [Header("Models")]
    public VotePosition votePosition;
    public VoteOneChoice voteOneChoice;
    public VoteMultipleChoice voteMultipleChoice;
    public VoteBool voteBool;

    [Header("Manager")]
    public VoteManager voteManager;
    public UserBubbleManager userBubbleManager;
    public CommentManager commentManager;

    [Header("Categories")]
    public Transform categorieParent;

    [Header("SubjectName")]
    public TextMeshProUGUI subjectNameTxt;

    [Header("UserScroll")]
    public GameObject userScroll;
    public GameObject touchDetector;

    [Header("Timer")]
    public GameObject timerTxt;
    /// <summary>
    /// Countdown length in seconds; VotePhase overwrites it with the room's timerMax.
    /// </summary>
    public int timerDuration = 3;
    public int timeLeft;
    private bool isTimerRunning = false;
    private Coroutine timerCoroutine;
    /// <summary>
    /// Raised by TimerRoutine on each tick and consumed by Update.
    /// </summary>
    private bool sendTimer = false;

    [Header("EndPhase")]
    public GameObject stillVotingTxt;
    public GameObject dropdownSubjectObj;
    private TMP_Dropdown subjectDd;

    [Header("Buttons")]
    public ButtonsVoteManager buttonManager;
    public FlexibleAnimationController animationController;

    void Update()
    {
        if (sendTimer)
        {
            // The flag is cleared before sending, so each raise produces one request with timeLeft
            // as it is at that frame.
            sendTimer = false;
            Timer timer = new Timer
            {
                time = timeLeft
            };
            voteManager.wsClient.CreateRequest("newTimeElapsed", JsonUtility.ToJson(timer));
        }
    }

    #region Vote
    public void InitializeVote(VoteModelType modelTypeSelected, List<VoteParticipant> participants)
    {
        // Supprimer les anciens templates
        if (votePosition)
            Destroy(votePosition.gameObject);
        if (voteOneChoice)
            Destroy(voteOneChoice.gameObject);
        if (voteMultipleChoice)
            Destroy(voteMultipleChoice.gameObject);
        if (voteBool)
            Destroy(voteBool.gameObject);
        // A new vote starts with this user's vote not yet sent.
        hasVoted = false;

        // The previous round's votes and results are cleared only when a VotePhase is linked.
        if (voteManager.votePhase)
        {
            voteManager.voteManagerData.votes.Clear();
            voteManager.voteManagerData.results.Clear();
        }

        switch (modelTypeSelected)
        {
            case VoteModelType.KANO:
                // The prefab is looked up by category name; if no category matches, Find returns
                // null and reading prefab throws before any template exists.
                GameObject kanoTemplate = Instantiate(categories.Find(x => x.name == "KANO").prefab, categorieParent);
                votePosition = kanoTemplate.GetComponent<VotePosition>();
                votePosition.SetPanel(this);
                if (voteManager.votePhase)
                {
                    votePosition.SetVoteManager(voteManager.votePhase);
                }
                votePosition.SetUserBubbleManager(userBubbleManager);
                myVote = new PositionVote();
                break;

            case VoteModelType.SWOT:
                GameObject swotTemplate = Instantiate(categories.Find(x => x.name == "SWOT").prefab, categorieParent);
                voteMultipleChoice = swotTemplate.GetComponent<VoteMultipleChoice>();
                voteMultipleChoice.SetPanel(this);
                if (voteManager.votePhase)
                {
                    voteMultipleChoice.SetVoteManager(voteManager.votePhase);
                }
                voteMultipleChoice.SetVoteManagerData(voteManager.voteManagerData);
                voteMultipleChoice.SetUserBubbleManager(userBubbleManager);
                myVote = new MultipleVote();
                break;

            case VoteModelType.POID_TOP:
                GameObject poidTopTemplate = Instantiate(categories.Find(x => x.name == "POID_TOP").prefab, categorieParent);
                voteOneChoice = poidTopTemplate.GetComponent<VoteOneChoice>();
                voteOneChoice.SetPanel(this);
                if (voteManager.votePhase)
                {
                    voteOneChoice.SetVoteManager(voteManager.votePhase);
                }
                voteOneChoice.SetVoteManagerData(voteManager.voteManagerData);
                voteOneChoice.SetUserBubbleManager(userBubbleManager);
                myVote = new SingleVote();
                break;

            case VoteModelType.YN:
                GameObject ynTemplate = Instantiate(categories.Find(x => x.name == "YN").prefab, categorieParent);
                voteBool = ynTemplate.GetComponent<VoteBool>();
                voteBool.SetPanel(this);
                voteBool.SetVoteManagerData(voteManager.voteManagerData);
                voteBool.SetUserBubbleManager(userBubbleManager);
                myVote = new BoolVote();
                break;

            // An unknown model creates no template and leaves myVote as it was.
            default:

                break;
        }

        // Spawn user components
        userBubbleManager.SpawnUserBubbles(participants);
    }

    public void SetSubjectText(string text)
    {
        subjectNameTxt.text = text;
    }

    public void TryValidVote()
    {
        // A click while the voting button animation is still playing sends nothing.
        if (!buttonManager.animationControllerVoting.IsPlaying())
        {
            ValidVote();
        }
    }

    public void ValidVote()
    {
        // The vote is stamped with the shared subject index and remake round, the current subject
        // and the local user's id; int.Parse throws if the member id string is not numeric.
        myVote.phase.votePhase = voteManager.voteManagerData.phase.votePhase;
        myVote.phase.remakeVotePhase = voteManager.voteManagerData.phase.remakeVotePhase;
        myVote.subject = currentSubject;
        myVote.idUser = int.Parse(voteManager.gameManager.idMember);
        myVote.nameUser = voteManager.gameManager.userName;

        // Buttons are locked and hasVoted is set in the same call that sends, so the same choice
        // cannot be validated again in this round.
        buttonManager.SetInteractValidateVoteBtn(false);
        commentManager.ResetComment();
        buttonManager.SetInteractAddCommentBtn(false);
        hasVoted = true;

        SendVote(myVote);

        // In ALL mode the client moves on by itself: the next subject starts at once, and after
        // the last subject the still-voting count is shown and the timer stopped.
        if (voteManager.voteManagerData.voteType == VoteType.ALL)
        {
            if (voteManager.votePhase.HasNextSubject())
            {

                voteManager.votePhase.NextVotePhase();
            }
            else
            {
                stillVotingTxt.SetActive(true);
                StopTimer();
            }
        }
    }

    // /*************************************************
    // Send Vote to server
    // *************************************************/
    public void SendVote(Vote vote)
    {
        voteManager.wsClient.CreateRequest("newVote", JsonUtility.ToJson(vote));
    }

    /*************************************************
   Gerer réception StillVoting
   *************************************************/
    public void SetStillVotingText(int nbVoted)
    {
        // Shows votes received over participants, e.g. 3 votes among 5 participants gives "3/5".
        stillVotingTxt.GetComponent<TextMeshProUGUI>().text = nbVoted.ToString() + "/" + voteManager.voteManagerData.participants.Count.ToString();
    }
    #endregion

    #region Results
    /// <summary>
    /// Hands the votes to the template field for the given model; only the field of the model
    /// InitializeVote last built holds a live template.
    /// </summary>
    public void SpawnAllVotes(VoteModelType type, List<Vote> votes)
    {
        switch (type)
        {
            case VoteModelType.KANO:
                votePosition.SpawnVote(votes);
                break;
            case VoteModelType.SWOT:
                voteMultipleChoice.SpawnVote(votes);
                break;
            case VoteModelType.POID_TOP:
                voteOneChoice.SpawnVote(votes);
                break;
            case VoteModelType.YN:
                voteBool.SpawnVote(votes);
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Stops a countdown still running, so it no longer ticks and a later StartTimer starts afresh.
    /// </summary>
    public void ShowResults(VoteModelType modelTypeSelected, List<VoteParticipant> participants, List<Vote> votes)
    {
        // Switches the panel to read-only: marks users who left a comment, shows the user list,
        // locks the vote and comment buttons, then draws every vote.
        gameObject.SetActive(true);
        StopTimer();
        userBubbleManager.ManageCommentIcon(votes);
        userScroll.SetActive(true);
        touchDetector.SetActive(false);
        buttonManager.SetInteractValidateVoteBtn(false);
        buttonManager.SetInteractAddCommentBtn(false);
        buttonManager.animationControllerVoting.SetAnimationState(false);
        SpawnAllVotes(modelTypeSelected, votes);
    }

    public void ShowTokenUser(int id)
    {
        // An id of -1 means no user, so the template gets an empty name; any other id must be in
        // participants, or Find returns null and reading name throws.
        string name = "";
        if (id != -1)
            name = voteManager.voteManagerData.participants.Find(x => x.id == id).name;

        switch (voteManager.voteManagerData.modelTypeSelected)
        {
            case VoteModelType.KANO:
                votePosition.ShowTokenUser(id, name);
                break;
            case VoteModelType.SWOT:
                voteMultipleChoice.ShowChoiceUser(id, name);
                break;
            case VoteModelType.POID_TOP:
                voteOneChoice.ShowChoiceUser(id, name);
                break;
            case VoteModelType.YN:
                voteBool.ShowChoiceUser(id, name);
                break;
            default:
                break;
        }
    }

    public void AskComment()
    {
        if (buttonManager.animationControllerAskComment.IsPlaying())
        {
            return;
        }

        // The request targets the user whose bubble was highlighted last. It is keyed by user id,
        // subject id and remake round, the same values UpdateVoteComment uses to find the vote.
        UserBubble userBubble = userBubbleManager.FindLastHighlight();

        AskingComment askingComment = new AskingComment
        {
            idUser = userBubble.id,
            idSubject = currentSubject.id,
            remakePhase = voteManager.voteManagerData.phase.remakeVotePhase
        };

        voteManager.wsClient.CreateRequest("askComment", JsonUtility.ToJson(askingComment));
    }

    public void ResetVote(VoteModelType type)
    {
        ClearVotes(type);
        hasVoted = false;
        // -1 leaves both phase fields unset until ValidVote copies the shared round into them
        // again.
        myVote.phase.votePhase = -1;
        myVote.phase.remakeVotePhase = -1;
        myVote.comment = "";

        // Each subclass gets its own empty value: SingleVote uses -1 for no choice, and a
        // MultipleVote list is cleared in place.
        if (myVote is PositionVote position)
            position.voteData = new Vector2(0, 0);
        else if (myVote is SingleVote single)
            single.voteData = -1;
        else if (myVote is MultipleVote multiple)
            multiple.voteData.Clear();
        else if (myVote is BoolVote boolVote)
            boolVote.voteData = false;
        // The reference is replaced instead of edited because ValidVote made myVote.subject the
        // same object as currentSubject; editing it would change the shown subject too.
        myVote.subject = new Subject();
    }

    public void ClearVotes(VoteModelType type)
    {
        switch (type)
        {
            case VoteModelType.KANO:
                votePosition.ResetToken();
                break;
            case VoteModelType.SWOT:
                voteMultipleChoice.ResetChoice();
                break;
            case VoteModelType.POID_TOP:
                voteOneChoice.ResetChoice();
                break;
            case VoteModelType.YN:
                voteBool.ResetVote();
                break;
            default:
                break;

        }
    }

    public void ToggleAdminButton(bool state)
    {
        buttonManager.animationControllerAskComment.SetAnimationState(state);
        buttonManager.animationControllerResult.SetAnimationState(state);
    }

    public void SetDropDown(List<string> subjects)
    {
        // subjectDd is fetched here, so SetDropDown must run before ChangeResult reads
        // subjectDd.value.
        subjectDd = dropdownSubjectObj.GetComponent<TMP_Dropdown>();
        subjectDd.ClearOptions();

        foreach (string item in subjects)
        {
            // Newlines are removed so each subject name shows on one line in the dropdown.
            string sanitized = item.Replace("\n", "");
            subjectDd.options.Add(new TMP_Dropdown.OptionData(sanitized));
        }

        // Redraws the caption after the options list was filled directly.
        subjectDd.RefreshShownValue();
    }

    public void ToggleDdSubject(bool state)
    {
        dropdownSubjectObj.SetActive(state);
    }

    public void ChangeResult()
    {
        // The dropdown index is used directly as an index into results. EndPhase built the options
        // from results in the same order after dropping empty lists, so each entry has at least
        // one vote.
        int idSubject = subjectDd.value;

        ClearVotes(voteManager.voteManagerData.modelTypeSelected);
        SpawnAllVotes(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.results[idSubject]);
        // votes now refers to the same list as that results entry, so comments later set through
        // votes also appear in results.
        voteManager.voteManagerData.votes = voteManager.voteManagerData.results[idSubject];
        // Subject and phase come from the first vote, so later comment requests match this result
        // in UpdateVoteComment.
        currentSubject = voteManager.voteManagerData.votes[0].subject;
        voteManager.voteManagerData.phase = voteManager.voteManagerData.votes[0].phase;
        userBubbleManager.ManageCommentIcon(voteManager.voteManagerData.votes);
        // The ?. skips the refresh when no bubble is highlighted.
        userBubbleManager.FindLastHighlight()?.ShowUserResponse();
        commentManager.ToggleUserComment(false);
    }
    #endregion

    public void HideUserScroll()
    {
        userScroll.SetActive(false);
        touchDetector.SetActive(false);
        userBubbleManager.FindLastHighlight()?.SetHighlight(false);
        userBubbleManager.RemoveUsernameBubble();
    }

    public void CloseVote()
    {
        if (buttonManager.animationControllerEnd.IsPlaying())
        {
            return;
        }

        // Only a user whose role allows voting sends closeVote (with a zero Vector2 as payload)
        // and clears the viewer id; the background closes for every user.
        if (voteManager.gameManager.userRole.vote)
        {
            // Send end to server
            voteManager.wsClient.CreateRequest("closeVote", JsonUtility.ToJson(new Vector2(0, 0)));
            voteManager.voteManagerData.idVoteViewer = -1;
        }

        voteManager.animationControllerBackground.SetAnimationState(false, voteManager.SetStatePlayerMovement);
    }

    #region Timer
    public void StartTimer()
    {
        // A second StartTimer while a countdown is running is ignored, so only one countdown runs
        // at a time.
        if (isTimerRunning)
        {
            return;
        }
        timeLeft = timerDuration;
        timerTxt.SetActive(true);
        isTimerRunning = true;
        timerCoroutine = StartCoroutine(TimerRoutine());
    }

    public void StopTimer()
    {
        // Once TimerRoutine has finished, EndTimer has already cleared the flag, so this returns
        // early and leaves timerTxt as it is.
        if (!isTimerRunning)
        {
            return;
        }
        timeLeft = timerDuration;
        timerTxt.SetActive(false);
        StopCoroutine(timerCoroutine);
        isTimerRunning = false;
    }

    public void EndTimer()
    {
        isTimerRunning = false;
    }

    IEnumerator TimerRoutine()
    {
        timerTxt.GetComponent<TextMeshProUGUI>().text = timerDuration.ToString();
        // With timerDuration 3 the text goes 3, 2, 1, 0 at one-second steps and Update sends 2, 1,
        // 0; a duration of 0 or less skips the loop and sends timeLeft once.
        while (timeLeft > 0)
        {
            yield return new WaitForSeconds(1f);
            timeLeft--;

            sendTimer = true;
            timerTxt.GetComponent<TextMeshProUGUI>().text = timeLeft.ToString();
        }
        // Raised again after the loop so a value is still sent when the loop body never ran.
        sendTimer = true;
        // Only clears the running flag; the coroutine then ends on its own.
        EndTimer();
    }
    #endregion
}
