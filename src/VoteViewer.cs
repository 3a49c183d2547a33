/*
 * Shows one stored vote result in a VotePanel, using fields inherited from VoteManager_Data.
 * Initialize copies the data in and disables the comment buttons. It then fills the subject
 * drop-down with one entry per non-empty result list and displays the first remaining result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VoteViewer : VoteManager_Data
{
    [Header("Vote Viewer Data")]
    public int id;
    public VotePanel votePanel;

    public void Initialize(int a_id, List<Subject> a_subjects, List<List<Vote>> a_results, List<VoteParticipant> a_participants, VoteModelType a_modelType)
    {      
        id = a_id;
        participants = a_participants;
        subjects = a_subjects;
        results = a_results;
        modelTypeSelected = a_modelType;
        votePanel.InitializeVote(modelTypeSelected, participants);
        votePanel.buttonManager.ToggleAskCommentBtn(false);
        votePanel.buttonManager.SetInteractShowCommentBtn(false);

        votePanel.gameObject.SetActive(true);

        // Setting Drop Down

        List<string> options = new List<string>();
        // Empty lists are collected here and removed after the loop, because removing from results
        // while enumerating it would throw; results is the caller's list, so the removal is
        // visible there too.
        List<List<Vote>> toRemove = new List<List<Vote>>();

        foreach (var voteList in results)
        {
            if(voteList.Count == 0){
                toRemove.Add(voteList);     
            }else{
                options.Add(voteList[0].subject.name);
            }
        }

        foreach (var voteList in toRemove)
        {
            results.Remove(voteList);
        }

        votePanel.SetDropDown(options);
        votePanel.ToggleDdSubject(true);


        votePanel.ResetVote(modelTypeSelected);
        // The drop-down options and results keep the same order, so index 0 of each names the same
        // subject; when every list was empty, no result is shown.
        if (results.Count > 0)
        {
            votePanel.ShowResults(modelTypeSelected, participants, results[0]);

            votes = results[0];

            votePanel.currentSubject = results[0][0].subject;
        }
    }
}
