/*
 * Variant of VoteOneChoice in which a user may pick several options. The local MultipleVote holds
 * a list of chosen indices, and clicks toggle options in and out of that list. Results and a
 * user's highlight cover every index in each MultipleVote.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteMultipleChoice : VoteOneChoice
{
    public override void SpawnVote(List<Vote> votes) {
        // Counts are added to whatever each VoteChoice already holds, and ResetChoice is what
        // zeroes them. The label animation restarts once for each counted index.
        UnselectAll();
        foreach (Vote vote in votes) {
            if (vote is MultipleVote multipleVote) {
                foreach (var id in multipleVote.voteData) {
                    VoteChoice choiceSelected = choices[id].GetComponent<VoteChoice>();
                    choiceSelected.SetNbVote(choiceSelected.GetNbVote() + 1);
                    choiceSelected.UpdTxt();
                }
            }
        }
    }

    public override void ShowChoiceUser(int id, string name) {
        UnselectAll();

        if (usernameBubble) {
            Destroy(usernameBubble);
        }

        if (id == -1) return;

        usernameBubble = Instantiate(prefabUsernameBubble, transform);
        RectTransform rtBubble = usernameBubble.GetComponent<RectTransform>();
        RectTransform rt = GetComponent<RectTransform>();
        rtBubble.anchoredPosition = new Vector2(0, rt.rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        userBubbleManager.SetUsernameBubble(usernameBubble);
        votePanel.touchDetector.SetActive(true);
        Vote result = voteManagerData.votes.Find(v => v.idUser == id);
        if (result is MultipleVote multipleVote) {
            foreach (var voteIndex in multipleVote.voteData) {
                Select(choices[voteIndex]);
            }
        }
    }

    public override void ResetChoice() {
        foreach (GameObject choice in choices) {
            VoteChoice voteChoice = choice.GetComponent<VoteChoice>();
            voteChoice.SetNbVote(0);
            voteChoice.UpdTxt();
            Unselect(choice);
        }
        // Assurez-vous que le type de voteData est List<int>
        if (votePanel.myVote is MultipleVote multipleVote) multipleVote.voteData.Clear();
    }

    public override void HandleClick(PointerEventData eventData, GameObject objClicked) {
        // With no VotePhase set, clicks are always accepted; otherwise they are accepted only
        // during VOTING.
        if (voteManager != null && voteManager.voteTime != VoteTime.VOTING) {
            return;
        }
        VoteChoice choiceClicked = objClicked.GetComponent<VoteChoice>();
        if (choiceClicked.clicked) {
            choiceClicked.clicked = false;
            int index = Unselect(objClicked);
            if (votePanel.myVote is MultipleVote multipleVote) {
                // Unselect returns the tile's index, and the first equal entry is removed from the
                // list.
                multipleVote.voteData.Remove(index);

                // When the last choice is removed, both buttons are disabled, so validate and
                // comment stay off until something is picked again.
                if (multipleVote.voteData.Count == 0) {
                    votePanel.buttonManager.SetInteractValidateVoteBtn(false);
                    votePanel.buttonManager.SetInteractAddCommentBtn(false);
                    return;
                }
            }
        } else {
            choiceClicked.clicked = true;
            int index = Select(objClicked);
            if (votePanel.myVote is MultipleVote multipleVote) {
                multipleVote.voteData.Add(index);
            }
            // Any added choice enables both buttons; for example, picking 0 then 2 gives voteData
            // [0, 2].
            votePanel.buttonManager.SetInteractValidateVoteBtn(true);
            votePanel.buttonManager.SetInteractAddCommentBtn(true);
        }
    }
}
