/*
 * Handles a single-choice vote over a list of option tiles. The setters supply the vote phase,
 * shared vote data, panel and bubble manager. During VOTING, HandleClick lets the user pick one
 * tile and writes its index into the local SingleVote. SpawnVote tallies everyone's indices on the
 * tiles, ShowChoiceUser highlights one user's pick under a name bubble, and ResetChoice clears
 * counts and selection. VoteMultipleChoice overrides the virtual members to allow several picks.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteOneChoice : MonoBehaviour
{
    public List<GameObject> choices;
    public GameObject prefabUsernameBubble;
    public VotePhase voteManager;
    public VoteManager_Data voteManagerData;
    public VotePanel votePanel;
    protected UserBubbleManager userBubbleManager;
    protected GameObject usernameBubble;

    #region Start
    private void Start() {
       
    }
    #endregion

    #region Manager

    public void SetPanel(VotePanel panel) {
        votePanel = panel;
    }

    public void SetVoteManager(VotePhase manager) {
        voteManager = manager;
    }

    public void SetVoteManagerData(VoteManager_Data manager) {
        voteManagerData = manager;
    }

    public void SetUserBubbleManager(UserBubbleManager manager) {
        userBubbleManager = manager;
    }

    #endregion

    #region Vote

    /// <summary>
    /// Affiche les votes sur les choix
    /// </summary>
    public virtual void SpawnVote(List<Vote> votes) {
        // Only highlights are cleared here. Counts are added to each tile's current nbVote, so
        // ResetChoice has to run first for a fresh tally. Every tile's label is animated
        // afterwards, including tiles with a zero count.
        UnselectAll();
        foreach (Vote vote in votes) {
            if (vote is SingleVote singleVote) {
                // voteData is used directly as an index into choices, so it has to fall within the
                // list.
                VoteChoice choiceSelected = choices[singleVote.voteData].GetComponent<VoteChoice>();
                choiceSelected.SetNbVote(choiceSelected.GetNbVote() + 1); // incrémente le nombre de vote
            }
        }
        foreach (GameObject choice in choices) {
            choice.GetComponent<VoteChoice>().UpdTxt();
        }
    }

    #endregion

    /// <summary>
    /// Applique un effet visuel sur le choix sélectionné.
    /// </summary>
    /// <param name="choice">Le choix sélectionné</param>
    public int Select(GameObject choice) {
        // Tiles are matched by reference; a tile that is not in choices gets -1 and is left
        // unchanged.
        int index = choices.FindIndex(c => c == choice);
        if (index != -1) {
            choice.GetComponent<VoteChoice>().animationController.SetAnimationState(true);
            choice.GetComponent<VoteChoice>().clicked = true;
        }
        return index;
    }
    /// <summary>
    /// Applique un effet visuel sur le choix désélectionné.
    /// </summary>
    /// <param name="choice">Le choix désélectionné</param>
    public int Unselect(GameObject choice) {
        int index = choices.FindIndex(c => c == choice);
        if (index != -1) {
            choice.GetComponent<VoteChoice>().animationController.SetAnimationState(false);
            choice.GetComponent<VoteChoice>().clicked = false;
        }
        return index;
    }

    /// <summary>
    /// Permet de vote.
    /// </summary>
    /// <param name="index">L'index de choice</param>
    public virtual void Vote(int index) {
        foreach (GameObject choice in choices) {
            Unselect(choice);
        }
    }

    #region UserLocalSelection

    public virtual void ShowChoiceUser(int id, string name) {
        UnselectAll();
        if (usernameBubble) {
            Destroy(usernameBubble);
        }

        // An id of -1 only clears the highlights and the old bubble.
        if (id == -1) return;

        usernameBubble = Instantiate(prefabUsernameBubble, transform);
        RectTransform rtBubble = usernameBubble.GetComponent<RectTransform>();
        RectTransform rt = GetComponent<RectTransform>();
        rtBubble.anchoredPosition = new Vector2(0, rt.rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        userBubbleManager.SetUsernameBubble(usernameBubble);
        votePanel.touchDetector.SetActive(true);

        // A user with no vote, or with a vote of another type, gets a bubble but no highlighted
        // tile.
        Vote result = voteManagerData.votes.Find(v => v.idUser == id);
        if (result is SingleVote singleVote) {
            Select(choices[singleVote.voteData]);
        }
    }

    #endregion

    public virtual void ResetChoice() {
        foreach (GameObject choice in choices) {
            VoteChoice voteChoice = choice.GetComponent<VoteChoice>();
            voteChoice.SetNbVote(0);
            voteChoice.UpdTxt();
            Unselect(choice);
        }
        // A value of -1 marks the local SingleVote as having no choice.
        if (votePanel.myVote is SingleVote singleVote) singleVote.voteData = -1;
    }

    #region Highlight

    public void UnselectAll() {
        foreach (GameObject choice in choices) {
            Unselect(choice);
        }
    }

    #endregion

    public virtual void HandleClick(PointerEventData eventData, GameObject objClicked) {
        // Clicks pass when no VotePhase is set, or when it is in VOTING.
        if (voteManager != null && voteManager.voteTime != VoteTime.VOTING) {
            return;
        }
        VoteChoice choiceClicked = objClicked.GetComponent<VoteChoice>();
        // Clicking the tile that is already selected does nothing. Picking another tile first
        // clears all highlights, so at most one tile stays selected.
        if (!choiceClicked.clicked) {
            UnselectAll();
            choiceClicked.clicked = true;
            int index = Select(objClicked);
            if (votePanel.myVote is SingleVote singleVote) {
                singleVote.voteData = index;
            }
            // Buttons are never disabled in this class, since a pick can only be replaced, not
            // removed.
            votePanel.buttonManager.SetInteractValidateVoteBtn(true);
            votePanel.buttonManager.SetInteractAddCommentBtn(true);
        }
    }
}
