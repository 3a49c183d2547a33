/*
 * Tests votes on the shared board, with the local player as organiser or participant and a second
 * member sending vote messages over its own socket. Shared helpers create two notes and select
 * them as subjects. They then open a vote of a chosen model and wait until the other member is in
 * the waiting room. Votes from the other member are built from the latest room state it received,
 * so each vote targets the current subject and phase. The tests cover yes/no votes with re-votes
 * and comments, choice and KANO models, joining and leaving as a participant, time running out,
 * empty votes, and all-at-once votes with their result panels.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 26: votes, with the organiser (Ada) and a participant (Bea) in the same room.</summary>
public class VoteTests
{
    /// <summary>
    /// The frames let the new note settle before the next step.
    /// </summary>
    static void Note(PlayerRun run, string text)
    {
        BoardTests.CreateNote(run, text);
        run.Frames(25);
    }

    /// <summary>
    /// Ada writes "First", pans, writes "Second", starts a vote and picks both notes as its
    /// subjects.
    /// </summary>
    static void SelectTwoNotes(PlayerRun run)
    {
        Note(run, "First");
        // Dragging the camera 300 pixels to the left moves the view, so the second note is not
        // created on top of the first.
        run.Do("press Camera 600 300");
        run.Frames(2);
        run.Do("drag 300 300");
        run.Frames(3);
        run.Do("release");
        run.Frames(2);
        Note(run, "Second");
        run.Do("click Canvas/VoteTool/StartCancel");
        run.Frames(2);
        // The notes are copied to an array before any of them is selected.
        foreach (NoteGestion note in Object.FindObjectsByType<NoteGestion>(FindObjectsSortMode.None).Where(n => n.name == "note(Clone)").ToArray())
            BoardTests.Select(run, note);
        run.Do("click Canvas/Border/Validate");
    }

    /// <summary>Ada opens a vote on two notes with the model given (and a title); Bea joins its waiting room.</summary>
    static PlayerRun VoteWithBea(string model, out Peer bea, bool allAtOnce = false, string title = null)
    {
        var run = BoardTests.OnBoard(out bea, out string code, adaOrganises: true);
        SelectTwoNotes(run);
        run.Do("click Canvas/ModelPicker/" + model);
        // Option 1 of the type dropdown is the all-at-once mode, in which every subject is voted
        // in turn without stopping at results.
        if (allAtOnce) run.Do("pick Canvas/ModelPicker/Type 1");
        if (title != null) run.Do("type Canvas/ModelPicker/Title " + title);
        run.Do("click Canvas/ModelPicker/Validate");
        // C# lambdas cannot capture an out parameter, so the peer is copied to a local for the
        // wait below.
        Peer participant = bea;
        run.Until(() => participant.Got("roomVoteData") != null, "Bea's notice");
        bea.Send("addVoteParticipant", new JObject { ["id"] = 2, ["name"] = "Bea" }.ToString());
        // Two rows mean the organiser and the other member are both in the waiting room.
        run.Until(() => Player.Commands.Find("Canvas/WaitingRoom/Users").transform.childCount == 2, "Bea in the waiting room");
        return run;
    }

    /// <summary>
    /// The subject is picked from the room's subject list by its current votePhase index, and the
    /// phase is copied as it is, so the vote counts for the round the room is in.
    /// </summary>
    static string BeaVote(JToken room, JToken data) => new JObject
    {
        ["idUser"] = 2, ["nameUser"] = "Bea", ["comment"] = "", ["voteData"] = data,
        ["subject"] = room["subjects"][(int)room["phase"]["votePhase"]], ["phase"] = room["phase"]
    }.ToString();

    static int Rows() => Player.Commands.Find("Canvas/WaitingRoom/Users").transform.childCount;

    /// <summary>
    /// Latest room state the other member received, so votes follow phase changes.
    /// </summary>
    static JToken LastRoom(Peer bea) => JObject.Parse((string)bea.received.Last(m => (string)m["action"] == "roomVoteData")["properties"]);

    [Fact]
    public void YesNoVoteShowsBothVotesThenReVoteNextSubjectAndEnd()
    {
        using var run = VoteWithBea("YN", out Peer bea, title: "Pick one");
        using (bea)
        {
            Assert.Equal("Cancel Vote", PlayerRun.Text("Canvas/VoteTool/StartCancel/Label"));
            Assert.Equal("Pick one", PlayerRun.Text("Canvas/VoteTool/Title"));
            Assert.Equal("Pick one", (string)bea.Got("roomVoteData")["title"]);
            run.Do("click Canvas/WaitingRoom/Start");
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/YN(Clone)/Subjects/SubjectBox(Clone)") != null, "the subject box");
            Assert.Equal("First", PlayerRun.Text("Canvas/VotePanel/Subject"));
            // A yes/no vote starts with a 30 second timer, while the all-at-once vote further down
            // starts at 60.
            Assert.Equal("30", PlayerRun.Text("Canvas/VotePanel/Timer"));
            run.Do("click Canvas/VotePanel/Models/YN(Clone)/Subjects/SubjectBox(Clone)/Yes");
            // The other member's vote is sent only once its room state says voting, so it carries
            // the current phase.
            run.Until(() => (string)LastRoom(bea)["stateVote"] == "voting", "Bea's voting state");
            bea.Send("newVote", BeaVote(LastRoom(bea), false));
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/YN(Clone)/Result") != null, "the result");
            // One yes from the local player and one no from the other member.
            Assert.Equal("1", PlayerRun.Text("Canvas/VotePanel/Models/YN(Clone)/Result/Yes"));
            Assert.Equal("1", PlayerRun.Text("Canvas/VotePanel/Models/YN(Clone)/Result/No"));
            // The comment is from user 2, so its icon shows on the second user bubble.
            bea.Send("sendComment", new JObject { ["idUser"] = 2, ["idSubject"] = 0, ["remakePhase"] = 0, ["comment"] = "Why not" }.ToString());
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/UserScroll/Bubbles/UserBubble(Clone)[1]/CommentIcon") != null, "Bea's comment icon");

            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Result/Remake");
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/YN(Clone)/Subjects/SubjectBox(Clone)") != null, "the subject box again");
            // Redoing the vote raises the remake phase from 0 to 1.
            Assert.Equal(1, Object.FindFirstObjectByType<VoteManager_Data>().phase.remakeVotePhase);
            run.Do("click Canvas/VotePanel/Models/YN(Clone)/Subjects/SubjectBox(Clone)/Yes");
            // LastRoom now holds the remade phase, so this yes counts in the re-vote.
            bea.Send("newVote", BeaVote(LastRoom(bea), true));
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/YN(Clone)/Result") != null, "the re-vote's result");
            Assert.Equal("2", PlayerRun.Text("Canvas/VotePanel/Models/YN(Clone)/Result/Yes"));
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Result/Next");
            run.Until(() => PlayerRun.Text("Canvas/VotePanel/Subject") == "Second", "the second subject");
            run.Do("click Canvas/VotePanel/Models/YN(Clone)/Subjects/SubjectBox(Clone)/No");
            bea.Send("newVote", BeaVote(LastRoom(bea), false));
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/YN(Clone)/Result") != null, "the second result");
            Assert.Equal("2", PlayerRun.Text("Canvas/VotePanel/Models/YN(Clone)/Result/No"));
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Result/End");
            // End shows the results subject by subject.
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Subjects") != null, "the results of each subject");
            // The subject dropdown holds three entries, matching the three rounds run: the first
            // subject, its re-vote and the second subject.
            Assert.Equal(3, PlayerRun.Find<TMPro.TMP_Dropdown>("Canvas/VotePanel/Subjects").options.Count);

            run.Frames(10);
            run.Do("click Canvas/VotePanel/Close");
            run.Until(() => Player.Commands.Find("Canvas/VoteViewers/VoteViewerManager(Clone)") != null, "the result panel");
            // After the vote panel closes, the tool offers to start a vote again.
            Assert.Equal("Start Vote", PlayerRun.Text("Canvas/VoteTool/StartCancel/Label"));
            run.Do("click Canvas/VoteViewers/VoteViewerManager(Clone)/Icons/Icon(Clone)");
            string viewer = "Canvas/VoteViewers/VoteViewerManager(Clone)/Viewers/VoteViewer(Clone)/VotePanel/";
            run.Until(() => Player.Commands.Find(viewer + "Models/YN(Clone)/Result") != null, "the results in the panel");
            Assert.Equal(3, PlayerRun.Find<TMPro.TMP_Dropdown>(viewer + "Subjects").options.Count);
            // Clicking the second bubble shows that user's name on the model.
            run.Do("click " + viewer + "UserScroll/Bubbles/UserBubble(Clone)[1]");
            Assert.Equal("Bea", PlayerRun.Text(viewer + "Models/YN(Clone)/UsernameBubble(Clone)/Name"));
            run.Do("click Canvas/VoteViewers/VoteViewerManager(Clone)/Delete");
            run.Until(() => Player.Commands.Find("Canvas/VoteViewers/VoteViewerManager(Clone)") == null, "the panel to go");
            // Deleting the panel also tells the other member to remove it.
            run.Until(() => bea.Got("removeVoteViewer") != null, "Bea's removal");
        }
    }

    /// <summary>
    /// Each case gives a model, the choice the local player clicks and the other member's vote as
    /// JSON text; the SWOT vote is an array.
    /// </summary>
    [Theory]
    [InlineData("POID_TOP", "Top", "1")]
    [InlineData("SWOT", "Threats", "[3]")]
    public void ChoiceVotesAreCountedPerChoice(string model, string choice, string beaVote)
    {
        using var run = VoteWithBea(model, out Peer bea);
        using (bea)
        {
            run.Do("click Canvas/WaitingRoom/Start");
            string path = "Canvas/VotePanel/Models/" + model + "(Clone)/";
            run.Until(() => Player.Commands.Find(path + choice) != null, "the choices");
            run.Do("click " + path + choice);
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Voting/ValidateVote");
            // "1/2" means one of the two voters has voted.
            run.Until(() => PlayerRun.Text("Canvas/VotePanel/StillVoting") == "1/2", "Ada's vote");
            bea.Send("newVote", BeaVote(LastRoom(bea), JToken.Parse(beaVote)));
            // A count of 2 shows the other member's vote landed on the same choice as the local
            // player's.
            run.Until(() => PlayerRun.Text(path + choice + "/Count") == "2", "the result");
        }
    }

    [Fact]
    public void KanoTokensShowEachVoteAndTheirAverage()
    {
        using var run = VoteWithBea("KANO", out Peer bea);
        using (bea)
        {
            run.Do("click Canvas/WaitingRoom/Start");
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/KANO(Clone)") != null, "the board");
            // A press and release on the KANO board places the local player's token.
            run.Do("press Canvas/VotePanel/Models/KANO(Clone) 100 200");
            run.Do("release");
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Voting/ValidateVote");
            run.Until(() => PlayerRun.Text("Canvas/VotePanel/StillVoting") == "1/2", "Ada's vote");
            // A KANO vote is a point with x and y coordinates.
            bea.Send("newVote", BeaVote(LastRoom(bea), new JObject { ["x"] = -0.5, ["y"] = 0.5 }));
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/KANO(Clone)/VoteResult(Clone)") != null, "the result");
            run.Frames(5);
            Transform board = Player.Commands.Find("Canvas/VotePanel/Models/KANO(Clone)").transform;
            // One token per voter, plus a result object for the average.
            Assert.Equal(2, board.GetComponentsInChildren<VoteToken>().Length);
            Assert.NotNull(board.Find("VoteResult(Clone)"));

            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Result/Next");
            run.Until(() => PlayerRun.Text("Canvas/VotePanel/Subject") == "Second", "the second subject");
            run.Do("press Canvas/VotePanel/Models/KANO(Clone) 100 200");
            run.Do("release");
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Voting/ValidateVote");
            run.Until(() => PlayerRun.Text("Canvas/VotePanel/StillVoting") == "1/2", "Ada's vote on the second subject");
            bea.Send("newVote", BeaVote(LastRoom(bea), new JObject { ["x"] = 0.5, ["y"] = 0.5 }));
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/KANO(Clone)/VoteResult(Clone)") != null, "the second result");

            // Each subject's results, one after the other, have one average each.
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Result/End");
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Subjects") != null, "the results of each subject");
            run.Do("pick Canvas/VotePanel/Subjects 1");
            run.Frames(5);
            // After picking the second subject, the board must hold exactly one result, not one
            // per subject shown so far.
            Assert.Single(Player.Commands.Find("Canvas/VotePanel/Models/KANO(Clone)").transform.Cast<Transform>(), t => t.name == "VoteResult(Clone)");
        }
    }

    [Fact]
    public void ParticipantJoinsLeavesRejoinsVotesWhenTimeRunsOutAndSendsTheAskedComment()
    {
        // With role 3 the local player joins as a participant, and the other member opens and
        // drives the vote.
        using var run = BoardTests.OnBoard(out Peer bea, out string code, adaRole: 3);
        using (bea)
        {
            var subjects = new JArray(new JObject { ["id"] = 0, ["name"] = "Only" });
            // Model type 3 shows the YN model; a 2 second timer makes time run out quickly.
            bea.Send("openRoomVote", new JObject { ["voteType"] = "OBO", ["modelType"] = 3, ["subjects"] = subjects, ["timerMax"] = 2, ["idVoteViewer"] = -1, ["title"] = "Quick" }.ToString());
            bea.Send("addVoteParticipant", new JObject { ["id"] = 2, ["name"] = "Bea" }.ToString());
            run.Until(() => Player.Commands.Find("Canvas/JoinNotice") != null, "the join notice");
            run.Do("click Canvas/JoinNotice/Join");
            run.Until(() => Rows() == 2, "Bea and Ada in the waiting room");
            run.Do("click Canvas/WaitingRoom/Leave");
            run.Until(() => Rows() == 0, "Ada out of the waiting room");
            // Leaving the waiting room puts the local vote phase into CLOSE.
            Assert.Equal(VoteTime.CLOSE, Object.FindFirstObjectByType<VotePhase>().voteTime);
            run.Until(() => Player.Commands.Find("Canvas/JoinNotice") != null, "the notice again");
            run.Do("click Canvas/JoinNotice/Join");
            run.Until(() => Rows() == 2, "Ada back");
            run.Frames(10);
            // Extra frames must not add duplicate rows after rejoining.
            Assert.Equal(2, Rows());

            bea.Send("changeVoteState", new JObject { ["stateVote"] = "voting" }.ToString());
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Models/YN(Clone)/Subjects/SubjectBox(Clone)") != null, "the subject box");
            run.Do("click Canvas/VotePanel/Models/YN(Clone)/Subjects/SubjectBox(Clone)/Yes");
            // No vote is sent by the other member; the phase reaches RESULT only because the timer
            // runs out.
            run.Until(() => Object.FindFirstObjectByType<VotePhase>().voteTime == VoteTime.RESULT, "the time to run out");
            // The local player's yes is counted even though time ran out.
            Assert.Equal("1", PlayerRun.Text("Canvas/VotePanel/Models/YN(Clone)/Result/Yes"));

            // The request asks user 1, the local player, for a comment on subject 0.
            bea.Send("askComment", new JObject { ["idUser"] = 1, ["idSubject"] = 0, ["remakePhase"] = 0 }.ToString());
            run.Until(() => Player.Commands.Find("Canvas/VotePanel/Comment/AskPanel") != null, "the question");
            run.Do("type Canvas/VotePanel/Comment/AskPanel/Input Because");
            run.Do("click Canvas/VotePanel/Comment/AskPanel/Send");
            run.Until(() => bea.Got("sendComment") != null, "the comment");
            Assert.Equal("Because", (string)bea.Got("sendComment")["comment"]);

            // A vote that nobody votes in leaves a result panel that opens with nothing to show.
            bea.Send("closeVote", new JObject { ["x"] = 0, ["y"] = 0 }.ToString());
            bea.Send("openRoomVote", new JObject { ["voteType"] = "OBO", ["modelType"] = 3, ["subjects"] = subjects, ["timerMax"] = 2, ["idVoteViewer"] = -1, ["title"] = "Empty" }.ToString());
            run.Until(() => Player.Commands.Find("Canvas/JoinNotice") != null, "the next vote's notice");
            run.Do("click Canvas/JoinNotice/Join");
            // Only the local player is in this waiting room, since the other member was not added
            // again.
            run.Until(() => Rows() == 1, "Ada in the waiting room");
            bea.Send("changeVoteState", new JObject { ["stateVote"] = "voting" }.ToString());
            run.Until(() => Object.FindFirstObjectByType<VotePhase>().voteTime == VoteTime.RESULT, "the time to run out again");
            bea.Send("closeVote", new JObject { ["x"] = 0, ["y"] = 0 }.ToString());
            // The second vote gets its own result panel, addressed with index [1].
            run.Until(() => Player.Commands.Find("Canvas/VoteViewers/VoteViewerManager(Clone)[1]") != null, "the empty vote's panel");
            run.Do("click Canvas/VoteViewers/VoteViewerManager(Clone)[1]/Icons/Icon(Clone)");
            run.Frames(2);
            Assert.Empty(PlayerRun.Find<TMPro.TMP_Dropdown>("Canvas/VoteViewers/VoteViewerManager(Clone)[1]/Viewers/VoteViewer(Clone)/VotePanel/Subjects").options);
        }
    }

    [Fact]
    public void AllAtOnceVotesEverySubjectAndTheResultPanelMovesAndStartsANewVote()
    {
        using var run = VoteWithBea("POID_TOP", out Peer bea, allAtOnce: true);
        using (bea)
        {
            run.Do("click Canvas/WaitingRoom/Start");
            string path = "Canvas/VotePanel/Models/POID_TOP(Clone)/";
            run.Until(() => Player.Commands.Find(path + "Top") != null, "the choices");
            // The all-at-once vote starts with a 60 second timer.
            Assert.Equal("60", PlayerRun.Text("Canvas/VotePanel/Timer"));
            run.Do("click " + path + "Top");
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Voting/ValidateVote");
            // In all-at-once mode, validating moves straight on to the next subject without
            // showing results.
            run.Until(() => PlayerRun.Text("Canvas/VotePanel/Subject") == "Second", "the second subject");
            run.Do("click " + path + "Poids");
            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Voting/ValidateVote");
            JToken room = LastRoom(bea);
            bea.Send("newVote", BeaVote(room, 1));
            // The room state is changed by hand so the second vote targets subject 1; vote 1
            // counts as Top and vote 0 counts as Poids, matching the counts checked below.
            room["phase"]["votePhase"] = 1;
            bea.Send("newVote", BeaVote(room, 0));
            run.Until(() => PlayerRun.Text(path + "Poids/Count") == "2", "the second subject's result");
            Assert.Equal("0", PlayerRun.Text(path + "Top/Count"));

            run.Frames(10);
            run.Do("click Canvas/VoteButtons/Result/End");
            // End shows the first subject's results: two Top votes and no Poids.
            run.Until(() => PlayerRun.Text(path + "Top/Count") == "2", "the first subject's result");
            Assert.Equal("0", PlayerRun.Text(path + "Poids/Count"));
            run.Do("pick Canvas/VotePanel/Subjects 1");
            run.Until(() => PlayerRun.Text(path + "Poids/Count") == "2", "the second subject's result again");
            Assert.Equal("0", PlayerRun.Text(path + "Top/Count"));
            run.Frames(10);
            run.Do("click Canvas/VotePanel/Close");
            run.Until(() => Player.Commands.Find("Canvas/VoteViewers/VoteViewerManager(Clone)") != null, "the result panel");
            run.Do("click Canvas/VoteViewers/VoteViewerManager(Clone)/Icons/Icon(Clone)");
            string viewer = "Canvas/VoteViewers/VoteViewerManager(Clone)/Viewers/VoteViewer(Clone)/VotePanel/Models/POID_TOP(Clone)/";
            run.Until(() => Player.Commands.Find(viewer) != null && PlayerRun.Text(viewer + "Top/Count") == "2", "the POID/TOP results");
            run.Frames(10);
            // Dragging the panel's handle moves it, which is sent to the other member as
            // moveVoteViewer.
            run.Do("press Canvas/VoteViewers/VoteViewerManager(Clone)/Handle 100 100");
            run.Do("drag 300 150");
            run.Do("release");
            run.Until(() => bea.Got("moveVoteViewer") != null, "Bea's move");
            // The panel's id as announced when it was created.
            int id = (int)bea.Got("newVoteViewer")["idVoteViewerManager"];
            run.Do("click Canvas/VoteViewers/VoteViewerManager(Clone)/Icons/NewVote");
            run.Do("click Canvas/ModelPicker/YN");
            run.Do("click Canvas/ModelPicker/Validate");
            // A second waitingRoom state means the new vote has opened.
            run.Until(() => bea.received.Count(m => (string)m["action"] == "roomVoteData" && (string)JObject.Parse((string)m["properties"])["stateVote"] == "waitingRoom") == 2, "the new vote");
            // A vote started from a panel's NewVote icon carries that panel's id.
            Assert.Equal(id, (int)LastRoom(bea)["idVoteViewer"]);
            run.Until(() => Rows() == 1, "Ada alone in the new waiting room");
            run.Frames(10);
            // After more frames there is still only one row, since the other member was not added
            // to the new vote.
            Assert.Equal(1, Rows());
        }
    }
}
