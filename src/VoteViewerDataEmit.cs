/*
 * Shape of one vote viewer message: the manager fields, then a single vote's id, result groups,
 * participants and model type; T selects the vote subclass the results deserialise into.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoteViewerDataEmit<T> where T : Vote
{
    // voteViewerManager
    public int idVoteViewerManager;
    public Vector2 position;
    public List<Subject> subjects;
    public string title;

    // voteViewerData
    public int idVoteViewer;
    public List<List<T>> results = new List<List<T>>();
    public List<VoteParticipant> participants = new List<VoteParticipant>();
    public VoteModelType modelTypeSelected;
}
