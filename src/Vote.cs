/*
 * Serializable data shapes for a voting feature, sent as JSON with Unity's JsonUtility in the
 * other files. They hold the room settings and state, one user's vote, and the vote lists grouped
 * by subject round. Vote records who voted, on which subject, and a Phase pair made of the subject
 * index and the remake round. Each subclass adds a voteData field of a different type, one type
 * per vote model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Vote
[Serializable]
public class Subject
{
    public int id;
    public string name;
}

[Serializable]
public class OpenRoomProperties
{
    public string voteType;
    public VoteModelType modelType;
    public List<Subject> subjects;
    public int timerMax;
    public int idVoteViewer;
    public string title;
}

[Serializable]
public class VoteParticipant
{
    public int id;
    public string name;
}

[Serializable]
public class ParticipantWrapper
{
    public List<VoteParticipant> participants;
}

[Serializable]
public class Phase
{
    /// <summary>
    /// Index of the current subject in the subjects list; VotePhase.HasNextSubject compares it with
    /// subjects.Count - 1.
    /// </summary>
    public int votePhase;
    /// <summary>
    /// Remake round for the same subject: RestartVotePhase raises it by one, NextVotePhase sets it
    /// back to 0 and ResetVote sets it to -1.
    /// </summary>
    public int remakeVotePhase;
}

[Serializable]
public class VoteState
{
    public string stateVote;
}
#endregion

#region Base
[Serializable]
public class Vote
{
    public int idUser;
    public string nameUser;
    /// <summary>
    /// Created non-null so a vote's fields can be assigned at once; ValidVote replaces it with the
    /// panel's currentSubject object.
    /// </summary>
    public Subject subject = new Subject();
    public Phase phase = new Phase();
    public string comment;
}
#endregion

#region Vote types
[Serializable]
public class PositionVote : Vote
{
    public Vector2 voteData;
}

[Serializable]
public class SingleVote : Vote
{
    public int voteData;
}

[Serializable]
public class MultipleVote : Vote
{
    public List<int> voteData = new List<int>();
}

[Serializable]
public class BoolVote : Vote
{
    public bool voteData;
}
#endregion

#region Wrapper votes
[Serializable]
public class VoteWrapper<T> where T : Vote
{
    public List<T> votes = new List<T>();
}

[Serializable]
public class ResultVote<T> where T : Vote
{
    /// <summary>
    /// One inner list per subject round; EndPhase drops the empty lists and reads each subject name
    /// from a list's first vote.
    /// </summary>
    public List<List<T>> results = new List<List<T>>();
}

[Serializable]
public class SubjectWrapper
{
    public List<Subject> subjects;
}
#endregion

#region Room classes
[Serializable]
public class RoomVoteData<T> where T : Vote
{
    public Phase phase;

    public List<VoteParticipant> participants = new List<VoteParticipant>();
    public string voteType;
    public VoteModelType modelType;
    public List<Subject> subjects = new List<Subject>();

    public string stateVote;
    public List<T> votes = new List<T>();
    public List<List<T>> results = new List<List<T>>();

    public int timerMax;
    /// <summary>
    /// Seconds left when the room data was produced; copied into VotePanel.timeLeft when the local
    /// user rejoins a running vote.
    /// </summary>
    public int timerAct;

    public int idVoteViewer;

    public string title;
}
#endregion

#region Send data server
[Serializable]
public class Voter
{
    public int nbVoted;
}

[Serializable]
public class AskingComment
{
    public int idUser;
    public int idSubject;
    public int remakePhase;
    public string comment;
}
#endregion

#region Viewer data
public class VoteViewerData<T> where T : Vote
{
    public int id;
    public VoteModelType modelTypeSelected;
    public List<List<T>> results = new List<List<T>>();
    public List<VoteParticipant> participants = new List<VoteParticipant>();
}
#endregion
