/*
 * Shows and collects a yes/no vote. The setters supply the panel, shared vote data and bubble
 * manager. ValidVote writes the choice into the local BoolVote before VotePanel validates it.
 * SpawnVote replaces the subject boxes with a yes/no tally, and ShowChoiceUser enlarges the label
 * that a chosen user voted for.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class VoteBool : MonoBehaviour
{
    [Header("Manager")]
    public VoteManager_Data voteManagerData;
    public VotePanel votePanel;
    protected UserBubbleManager userBubbleManager;

    [Header("UI")]
    public GameObject prefabUsernameBubble;
    protected GameObject usernameBubble;

    [Header("Subject")]
    public GameObject prefabSubjectBox;
    public Transform parentSpawn;

    [Header("Result")]
    public GameObject resultPanel;
    public TextMeshProUGUI noTxt;
    public TextMeshProUGUI yesTxt;

    #region Start
    private void Start() {
        
    }
    #endregion

    #region Manager

    public void SetPanel(VotePanel panel) {
        votePanel = panel;
    }

    public void SetVoteManagerData(VoteManager_Data manager) {
        voteManagerData = manager;
    }

    public void SetUserBubbleManager(UserBubbleManager manager) {
        userBubbleManager = manager;
    }
    #endregion

    #region Result

    private void ToggleResultPanel(bool state) {
        resultPanel.SetActive(state);
    }

    private void SetYesTxt(string txt) {
        yesTxt.text = txt;
    }

    private void SetNoTxt(string txt) {
        noTxt.text = txt;
    }
    #endregion

    #region Subject

    public void SpawnSubjectBox(string subject) {
        GameObject obj = Instantiate(prefabSubjectBox, parentSpawn);
        BoolVoteBehavior boolVoteBehavior = obj.GetComponent<BoolVoteBehavior>();
        boolVoteBehavior.SetSubjectText(subject);
    }

    #endregion

    #region Vote

    public void ValidVote(bool isTrue) {
        // The bool is written only when the local vote is a BoolVote, but validation is requested
        // either way.
        if (votePanel.myVote is BoolVote boolVote) boolVote.voteData = isTrue;
        votePanel.ValidVote();
    }

    public void SpawnVote(List<Vote> votes) {
        // Subject boxes are cleared before the tally is shown. Votes of other types are skipped;
        // for example, true, false, true gives yes 2 and no 1.
        DestroyAllSubjectBox();
        ToggleResultPanel(true);
        int yesCount = 0;
        int noCount = 0;
        foreach (Vote vote in votes) {
            if (vote is BoolVote boolVote) {
                if (boolVote.voteData)
                    yesCount++;
                else
                    noCount++;
            }
        }
        SetYesTxt(yesCount.ToString());
        SetNoTxt(noCount.ToString());
    }

    #endregion

    #region UserLocalSelection

    public void ShowChoiceUser(int id, string name) {
        // Labels go back to size 36 and any earlier bubble is removed first, so an id of -1 only
        // clears the selection.
        UnselectAll();
        if (usernameBubble) {
            Destroy(usernameBubble);
        }

        if (id == -1) return;

        usernameBubble = Instantiate(prefabUsernameBubble, transform);
        RectTransform rtBubble = usernameBubble.GetComponent<RectTransform>();
        RectTransform rt = GetComponent<RectTransform>();
        // The bubble sits half the panel height above its anchor, for example 100 for a panel 200
        // high.
        rtBubble.anchoredPosition = new Vector2(0, rt.rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        userBubbleManager.SetUsernameBubble(usernameBubble);
        votePanel.touchDetector.SetActive(true);

        Vote result = voteManagerData.votes.Find(v => v.idUser == id);
        if (result is BoolVote boolVote) {
            // Size 50 marks the chosen label; a user with no vote, or with a vote of another type,
            // leaves both labels at 36.
            Select(boolVote.voteData);
        }
    }

    private void Select(bool voteData) {
        if (voteData)
            yesTxt.fontSize = 50;
        else
            noTxt.fontSize = 50;
    }
    private void UnselectAll() {
        yesTxt.fontSize = 36;
        noTxt.fontSize = 36;
    }
    private void DestroyAllSubjectBox() {
        foreach (Transform child in parentSpawn) {
            // Destroy takes effect at the end of the frame, so removing children does not disturb
            // this loop over parentSpawn.
            Destroy(child.gameObject);
        }
    }

    #endregion

    public void ResetVote() {
        ToggleResultPanel(false);
    }
}
