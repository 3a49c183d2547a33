/*
 * Serializable records describing a brainstorm room and its participants, plus a component that
 * holds one room. The Serializable attribute lets Unity show and store these fields in the
 * inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BrainstormProperties
{
    public string code;
    public string name;
    public string imageID;
    public int idBrainstorm;
    public string brainstormDate;
    public int idBrainstormStatus;
    public string libBrainstormStatus;
    public int idBrainstormRole;
    public string libBrainstormRole;
    public int idBrainstormBackground;
    public string libBrainstormBackground;
    public string organisatorName;
    /// <summary>
    /// Unlike the participants array, the participant count is kept as a string.
    /// </summary>
    public string nbrParticipants;
    public BrainstormParticipantsProperties[] participants;
    public string jsonDocument;
    public int idInvState;
    public string libInvState;
    /// <summary>
    /// Starts as an empty list holder rather than null, because BrainstormInfo.SetBrainstormInfo
    /// reads comments.commentsList without a null check.
    /// </summary>
    public BrainstormCommentsList comments = new BrainstormCommentsList();
}

[Serializable]
public class BrainstormParticipantsProperties
{
    public int idMember;
    public string lastName;
    public string firstName;
    public int idInvitationState;
    public string libInvitationState;
    
    public int idBrainstormRole;
    public string libBrainstormRole;
}

public class BrainstormData : MonoBehaviour
{
    /// <summary>
    /// Holds one room's data on a scene object.
    /// </summary>
    public BrainstormProperties room;
}
