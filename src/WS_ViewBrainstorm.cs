/*
 * Turns the board scene's server messages into updates. Each message is UTF-8 JSON holding an
 * action name and a properties string. Each action is routed to the manager that owns it: notes to
 * newNoteSystemManager, sections to sectionManager, and vote phases, participants, results and
 * viewers to voteManager's parts. Comment requests go to commentManager, and the full-board save
 * and the organiser role go to administrator. Note actions run a fixed sequence of calls that
 * share the note stored in newNoteSystemManager. Section messages are normalised first so that
 * their children are an object. Vote snapshots are read with Newtonsoft into a generic type chosen
 * by the room's model.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The board scene's client: hands each incoming board action to the part of the board that
/// handles it (notes, reactions, sections, the GameManager's notifications, votes, vote results,
/// organiser).
/// </summary>
public class WS_ViewBrainstorm : WS_Client
{
    /// <summary>
    /// Each of these must be assigned in the scene before a message for it arrives; an unassigned
    /// one makes its case throw a NullReferenceException.
    /// </summary>
    public NewNoteSystemManager newNoteSystemManager;
    public SectionManager sectionManager;
    public VoteManager voteManager;
    public CommentManager commentManager;
    public Administrator administrator;

    protected override void Start()
    {
        base.Start();
    }

    public override void ReceiveServerMessage(byte[] bytes)
    {
        if (bytes.Length == 0)
        {
            return;
        }
        DataEmit data = JsonUtility.FromJson<DataEmit>(Encoding.UTF8.GetString(bytes));
        Debug.Log("Receive message : " + data.action);
        switch (data.action)
        {
            // The note is stored in newNoteSystemManager first, and the following calls take no
            // note argument, so they act on what was stored; ResetNote ends the sequence for this
            // message.
            case "new note":
            case "show note":
                newNoteSystemManager.SetNewNoteProperties(JsonUtility.FromJson<NewNoteProperties>(data.properties), true);
                newNoteSystemManager.CheckIfMyNote(true);
                newNoteSystemManager.CreateNote(true);
                newNoteSystemManager.ResetNote(true);
                break;
            case "update note":
            case "release note":
                // receivedNoteToUpdate is read right after CheckIfNoteExists; when it is false, an
                // update for an unknown note is skipped.
                newNoteSystemManager.CheckIfNoteExists(data.properties);
                if (newNoteSystemManager.receivedNoteToUpdate)
                {
                    newNoteSystemManager.SetNotePropertiesFromUpdate(data.properties, true);
                }
                // ResetNote runs whether or not the note was found, so the stored note never
                // carries over to the next message.
                newNoteSystemManager.ResetNote(true);
                break;
            case "hide note":
                newNoteSystemManager.CheckIfNoteExists(data.properties);
                if (newNoteSystemManager.receivedNoteToUpdate)
                {
                    newNoteSystemManager.HideNote(true);
                }
                newNoteSystemManager.ResetNote(true);
                break;
            // The raw properties string is the notification's content; it is not parsed here.
            case "anonymous note":
                gameManager.notificationManager.NewNotification(data.properties);
                break;
            case "new reaction":
                ReceiveNoteReaction(JObject.Parse(data.properties));
                break;
            case "new section":
            case "update section":
            case "destroy section":
            // All four section actions share one parse, and the action name is passed on so that
            // SectionManager can tell them apart.
            case "section pickState update":
                // The children come as JSON text inside the message.
                JObject section = JObject.Parse(data.properties);
                // childrenInformation can arrive as a JSON string inside the JSON. JsonUtility
                // cannot fill SectionChildrenList from a string, so the string is parsed into an
                // object. When the field is absent, nothing is added and childrenInformation stays
                // null.
                if (section["childrenInformation"]?.Type == JTokenType.String)
                {
                    section["childrenInformation"] = JObject.Parse((string)section["childrenInformation"]);
                }
                // The normalised object is written back to text because JsonUtility only reads
                // strings.
                sectionManager.SectionReceived(JsonUtility.FromJson<SectionProperties>(section.ToString()), data.action);
                break;
            case "full json":
                administrator.SaveBrainstormInfo(data.properties);
                break;
            case "BeAdministrator":
                administrator.BeAdministrator();
                break;
            case "roomVoteData":
                ReceiveRoomVoteData(data.properties);
                break;
            case "waitingRoom":
                voteManager.votePhase.ShowWaitingRoom();
                break;
            case "closeWaitingRoom":
                voteManager.votePhase.CloseWaitingVoteRoom();
                break;
            case "addVoteParticipant":
                voteManager.waitingRoom.AddParticipant(JsonUtility.FromJson<VoteParticipant>(data.properties));
                break;
            case "removeVoteParticipant":
                // Only the participant's id is used for removal; the other fields parsed from the
                // message are ignored.
                voteManager.waitingRoom.RemoveParticipant(JsonUtility.FromJson<VoteParticipant>(data.properties).id);
                break;
            case "stillVoting":
                // properties here is a plain number such as "3"; any other text makes int.Parse
                // throw.
                voteManager.votePanel.SetStillVotingText(int.Parse(data.properties));
                break;
            case "votes":
                voteManager.voteManagerData.SetVotes(data.properties);
                break;
            case "result":
                voteManager.votePhase.StartResultVotePhase();
                break;
            case "results":
                voteManager.voteManagerData.SetResults(data.properties);
                break;
            case "remake":
                voteManager.votePhase.RestartVotePhase();
                break;
            case "next":
                voteManager.votePhase.NextVotePhase();
                break;
            case "askComment":
                commentManager.AskComment(JsonUtility.FromJson<AskingComment>(data.properties));
                break;
            case "sendComment":
                voteManager.votePhase.UpdateVoteComment(JsonUtility.FromJson<AskingComment>(data.properties));
                break;
            case "getVoteViewers":
                voteManager.voteViewerCollector.GetVoteViewers(data.properties);
                break;
            case "newVoteViewer":
                voteManager.voteViewerCollector.NewVoteViewer(data.properties);
                break;
            case "moveVoteViewer":
                voteManager.voteViewerCollector.MoveVoteViewer(data.properties);
                break;
            case "removeVoteViewer":
                voteManager.voteViewerCollector.RemoveVoteViewer(data.properties);
                break;
            // ServerReady is listed only so that it does not fall to the default branch and get
            // logged as unrecognized.
            case "ServerReady":
                break;
            default:
                UserLogManager.Instance.AddLog("Action not recognized : " + data.action);
                break;
        }
    }

    /// <summary>
    /// The note's whole reaction list arrives; fewer entries than shown remove one, more add one,
    /// the same number updates the counts.
    /// </summary>
    private void ReceiveNoteReaction(JObject properties)
    {
        // A reaction for a note that is not in notesDictionary is dropped; a message without id
        // throws on ToString.
        if (!newNoteSystemManager.notesDictionary.TryGetValue(properties["id"].ToString(), out GameObject note))
        {
            return;
        }
        ReactionWrapper received = JsonUtility.FromJson<ReactionWrapper>(properties["reactionListWrapper"].ToString());
        NoteReaction noteReaction = note.GetComponentInChildren<NoteReaction>(true);
        // The sign of the count difference picks the change: with 2 reactions shown, 3 received
        // gives 1 (add), 1 received gives -1 (remove), and 2 received gives 0 (update counts).
        int shown = noteReaction.noteGestion.note.reactionListWrapper.reactionList.Count;
        noteReaction.NewServerReaction(Math.Sign(received.reactionList.Count - shown), received);
    }

    /// <summary>
    /// The room's votes are typed by its model (KANO, SWOT, POID/TOP, YN), so the snapshot is read
    /// as RoomVoteData of that model's vote type.
    /// </summary>
    private void ReceiveRoomVoteData(string json)
    {
        // The JSON is parsed once to read modelType and again as a whole into the typed class; a
        // missing modelType makes the int cast throw.
        switch ((VoteModelType)(int)JObject.Parse(json)["modelType"])
        {
            case VoteModelType.KANO:
                voteManager.votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<PositionVote>>(json));
                break;
            case VoteModelType.SWOT:
                voteManager.votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<MultipleVote>>(json));
                break;
            case VoteModelType.POID_TOP:
                voteManager.votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<SingleVote>>(json));
                break;
            // YN (3) and any number outside the four members both end up here and are read as
            // BoolVote.
            default:
                voteManager.votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<BoolVote>>(json));
                break;
        }
    }
}
