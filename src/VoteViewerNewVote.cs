/*
 * Starts a new vote on a viewer's subjects when clicked, as long as the user's role may vote and
 * the vote tool is not in Cancel mode. It resets the VoteManager, loads the subjects, opens the
 * model picker and records the viewer id; both setters must be called before any click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteViewerNewVote : MonoBehaviour, IPointerClickHandler
{
    private VoteManager voteManager;
    private VoteViewerManager voteViewerManager; 

    public void SetVoteManager(VoteManager a_voteManager){
        voteManager = a_voteManager;
    }

    public void SetVoteViewerManager(VoteViewerManager a_voteViewerManager){
        voteViewerManager = a_voteViewerManager;
    }

    public void OnPointerClick(PointerEventData eventData){
        if(!voteManager.gameManager.userRole.vote) return;

        if(voteManager.voteTool.mode == VoteTool.Mode.Cancel) return;
        voteManager.Reset();
        voteManager.voteManagerData.SetSubject(voteViewerManager.subjects);
        voteManager.votePhase.ShowModelPicker();

        voteManager.voteManagerData.SetIdVoteViewer(voteViewerManager.id);

    }
}
