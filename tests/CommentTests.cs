/*
 * UI tests for a brainstorm's comment list and reactions. The player is driven through PlayerRun
 * commands, while a Peer account calls the HTTP API and sends named messages as another device
 * would. WithComments builds the shared start for every test: the peer organises a brainstorm and
 * posts one comment, then the player logs in, selects the widget and opens the comments tab. Each
 * test reads rows through Shown and posts text through Send. Results arrive asynchronously, so
 * checks wait with run.Until instead of asserting straight after an action.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using Xunit;

/// <summary>Jobs 14 and 15: a brainstorm's comments and their reactions, with Bea on another device.</summary>
public class CommentTests
{
    const string List = "Canvas/RightPanel/Details/CommentsTab/List";

    /// <summary>
    /// The peer is created only once the Login scene is up, because it needs run.url. Its
    /// brainstorm and comment exist before the player logs in. The out values are the code and
    /// idBrainstorm from the create reply, which later messages must quote.
    /// </summary>
    static PlayerRun WithComments(out Peer bea, out string code, out int id)
    {
        var run = new PlayerRun();
        run.UntilScene("Login");
        bea = new Peer(run.url, "bea@example.com", "bea-pass");
        JObject created = bea.Organise("Roadmap", 1, 3);
        code = (string)created["code"];
        id = (int)created["idBrainstorm"];
        bea.Api("/v1/entity/brainstorms/comments/create.php", ("idBrainstorm", id.ToString()), ("comment", "Hello from Bea"));
        run.LogIn("ada@example.com", "ada-pass");
        run.OpenLobby();
        // The widget appears asynchronously, so clicking before it exists would find nothing.
        run.Until(() => Player.Commands.Find("Canvas/Brainstorms/Brainstorm(Clone)") != null, "the widget");
        run.Do("click Canvas/Brainstorms/Brainstorm(Clone)");
        run.Do("click Canvas/RightPanel/Details/CommentsButton");
        // This waits for the first row, which is the peer's opening comment.
        run.Until(() => Player.Commands.Find(List + "/Comment(Clone)") != null, "the comments");
        return run;
    }

    /// <summary>
    /// Rows are read in hierarchy order. Where(c =&gt; c) uses Unity's bool conversion to drop
    /// destroyed components. A classic row reads as "name: text", and a reply row reads as its
    /// quoted original, " &gt; ", then the reply text.
    /// </summary>
    static string[] Shown() => Player.Commands.Find(List).GetComponentsInChildren<BrainstormCommentObject>()
        .Where(c => c)
        .Select(c => c.classicComment.activeSelf ? c.classicName.text + ": " + c.classicCommentText.text : c.textToAnswer.text + " > " + c.answerCommentText.text)
        .ToArray();

    /// <summary>
    /// One input serves new comments, replies and edits. Which one happens depends on the menu
    /// entry clicked before this call.
    /// </summary>
    static void Send(PlayerRun run, string text)
    {
        run.Do("type Canvas/RightPanel/Details/CommentsTab/Input " + text);
        run.Do("click Canvas/RightPanel/Details/CommentsTab/Send");
    }

    [Fact]
    public void CommentsAreListedAddedRepliedEditedAndDeletedForBoth()
    {
        using var run = WithComments(out Peer bea, out string code, out int id);
        using (bea)
        {
            // The list starts with exactly the peer's comment.
            Assert.Equal(new[] { "Bea Martin: Hello from Bea" }, Shown());
            // An empty send is expected to post nothing, because the next wait expects 2 rows and
            // not 3.
            Send(run, "");
            Send(run, "First idea here");
            run.Until(() => Shown().Length == 2, "the first comment");
            Send(run, "Second one");
            run.Until(() => Shown().Length == 3, "the second comment");
            // The peer gets one "new brainstorm comment" message per comment posted, so two here.
            run.Until(() => bea.received.Count(m => (string)m["action"] == "new brainstorm comment") == 2, "Bea's copies");

            // Row 1 is the player's own comment and offers no Reply. Only the peer's row 0 does.
            run.Do("hover " + List + "/Comment(Clone)[1]");
            Assert.Null(Player.Commands.Find("Canvas/RightPanel/Details/CommentsTab/CommentMenu/Reply"));
            run.Do("hover " + List + "/Comment(Clone)[0]");
            run.Do("click Canvas/RightPanel/Details/CommentsTab/CommentMenu/Reply");
            Send(run, "Agreed");
            run.Until(() => Shown().Length == 4, "the reply");
            // The reply shows a shortened quote of the original, ending in "...", before " > ".
            Assert.Equal("BeaMartin \"Hello from ...\" > Agreed", Shown()[3]);

            // Row 2 holds "Second one". Modify turns the next Send into an edit, and the peer
            // receives the new text.
            run.Do("hover " + List + "/Comment(Clone)[2]");
            run.Do("click Canvas/RightPanel/Details/CommentsTab/CommentMenu/Modify");
            Send(run, "Second, edited");
            run.Until(() => bea.Got("update brainstorm comment") != null, "Bea's edit");
            Assert.Equal("Second, edited", (string)bea.Got("update brainstorm comment")["comment"]);
            run.Do("hover " + List + "/Comment(Clone)[2]");
            run.Do("click Canvas/RightPanel/Details/CommentsTab/CommentMenu/Modify");
            // After a second Modify, an empty send leaves the comment as it was. The following
            // "Third" becomes a new row (5 in all), and row 2 keeps its edited text.
            Send(run, "");
            Send(run, "Third");
            run.Until(() => Shown().Length == 5, "a new comment");
            Assert.Equal("Ada Roy: Second, edited", Shown()[2]);

            run.Do("hover " + List + "/Comment(Clone)[2]");
            // Delete sits under More. The peer is told, and the rows drop from 5 to 4.
            run.Do("click Canvas/RightPanel/Details/CommentsTab/CommentMenu/More/Delete");
            run.Until(() => bea.Got("delete brainstorm comment") != null, "Bea's delete");
            run.Until(() => Shown().Length == 4, "the comment to go");
            Assert.DoesNotContain("Ada Roy: Second, edited", Shown());
        }
    }

    [Fact]
    public void OthersEditAndDeleteLandOnTheCommentTheyName()
    {
        using var run = WithComments(out Peer bea, out string code, out int id);
        using (bea)
        {
            Send(run, "Mine");
            run.Until(() => Shown().Length == 2, "my comment");
            // The hover is over the player's row 1 while the peer edits idComment 1. The edit must
            // land on the peer's row 0, not the hovered row. The test relies on the peer's opening
            // comment having idComment 1.
            run.Do("hover " + List + "/Comment(Clone)[1]");
            // The update.php reply is forwarded unchanged as the message body.
            string beaComment = bea.Api("/v1/entity/brainstorms/comments/update.php", ("idComment", "1"), ("comment", "Bea again"));
            bea.Send("update brainstorm comment", beaComment);
            run.Until(() => Shown()[0] == "Bea Martin: Bea again", "Bea's edit");
            Assert.Equal("Ada Roy: Mine", Shown()[1]);

            // A delete message wraps the delete.php reply under "comments", next to the
            // brainstorm's code.
            string gone = bea.Api("/v1/entity/brainstorms/comments/delete.php", ("idBrainstorm", id.ToString()), ("idComment", "1"));
            bea.Send("delete brainstorm comment", new JObject { ["brainstormCode"] = code, ["comments"] = gone }.ToString());
            run.Until(() => Shown().Length == 1, "Bea's comment to go");
            Assert.Equal("Ada Roy: Mine", Shown()[0]);

            // Two of Bea's comments go in one message, the later one first.
            string[] ids = new[] { "Two", "Three" }.Select(text =>
            {
                string created = bea.Api("/v1/entity/brainstorms/comments/create.php", ("idBrainstorm", id.ToString()), ("comment", text));
                bea.Send("new brainstorm comment", created);
                return (string)JObject.Parse(created)["idComment"];
            }).ToArray();
            run.Until(() => Shown().Length == 3, "Bea's two comments");
            // The ids are reversed so the later comment comes first. Each delete.php reply is
            // parsed as an array, and its first element goes into one combined array.
            var both = new JArray(ids.Reverse().Select(c => JArray.Parse(bea.Api("/v1/entity/brainstorms/comments/delete.php", ("idBrainstorm", id.ToString()), ("idComment", c)))[0]));
            bea.Send("delete brainstorm comment", new JObject { ["brainstormCode"] = code, ["comments"] = both.ToString() }.ToString());
            run.Until(() => Shown().Length == 1, "Bea's two comments to go");
            Assert.Equal("Ada Roy: Mine", Shown()[0]);

            // Bea's second comment on another brainstorm goes while this one's comments are shown.
            JObject second = bea.Organise("Second", 1, 3);
            // This message lets the player learn of the second brainstorm, so a second widget
            // appears.
            bea.Send("create brainstorm", new JObject { ["idBrainstorm"] = second["idBrainstorm"] }.ToString());
            // These comments are made through the API only, with no messages. The player sees them
            // only by loading that brainstorm's comments.
            string[] secondIds = new[] { "One", "Two" }.Select(text => (string)JObject.Parse(bea.Api("/v1/entity/brainstorms/comments/create.php",
                ("idBrainstorm", (string)second["idBrainstorm"]), ("comment", text)))["idComment"]).ToArray();
            // Showing the second brainstorm (2 rows) and then this one (1 row) leaves the second
            // brainstorm's comments loaded in its widget.
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[1]");
            run.Do("click Canvas/RightPanel/Details/CommentsButton");
            run.Until(() => Shown().Length == 2, "the second brainstorm's comments");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[0]");
            run.Do("click Canvas/RightPanel/Details/CommentsButton");
            run.Until(() => Shown().Length == 1, "this brainstorm's comments again");
            // This deletion names the second brainstorm while this one is shown. It must shrink
            // that widget's commentsList and leave the visible list untouched.
            gone = bea.Api("/v1/entity/brainstorms/comments/delete.php", ("idBrainstorm", (string)second["idBrainstorm"]), ("idComment", secondIds[1]));
            bea.Send("delete brainstorm comment", new JObject { ["brainstormCode"] = second["code"], ["comments"] = gone }.ToString());
            var secondInfo = Player.Commands.Find("Canvas/Brainstorms/Brainstorm(Clone)[1]").GetComponent<BrainstormInfo>();
            run.Until(() => secondInfo.commentsList.Count < 2, "the second brainstorm's comment to go");
            Assert.Equal(new[] { "Ada Roy: Mine" }, Shown());
        }
    }

    [Fact]
    public void ReactionsAreMergedPerEmojiAndCountedForBoth()
    {
        using var run = WithComments(out Peer bea, out string code, out int id);
        using (bea)
        {
            // Count(i) returns the trimmed count label of the i-th reaction chip on the only
            // comment row.
            string Count(int i) => PlayerRun.Text(List + "/Comment(Clone)/Reactions/Reaction(Clone)[" + i + "]/Count").Trim();
            run.Do("hover " + List + "/Comment(Clone)");
            run.Do("click Canvas/RightPanel/Details/CommentsTab/CommentMenu/React");
            // Choosing "like" is expected to send the comment's full reaction list: one entry with
            // id_react 1 and id_mb "1".
            run.Do("click Canvas/RightPanel/Details/CommentsTab/CommentMenu/Emojis/like");
            run.Until(() => bea.Got("new comment reaction") != null, "Bea's reaction message");
            Assert.Equal(new JArray(new JObject { ["id_react"] = 1, ["id_mb"] = "1" }).ToString(), bea.Got("new comment reaction")["reaction"].ToString());
            Assert.Equal("1", Count(0));

            // The comment is edited first, so the reaction that follows has to apply to the edited
            // row.
            bea.Send("update brainstorm comment", bea.Api("/v1/entity/brainstorms/comments/update.php", ("idComment", "1"), ("comment", "Bea again")));
            run.Until(() => Shown()[0] == "Bea Martin: Bea again", "Bea's edit");
            bea.Api("/v1/entity/brainstorms/comments/reaction/update.php", ("idReact", "1"), ("idComment", "1"));
            // The message carries the whole list. Two members with id_react 1 merge into one chip
            // counting 2.
            bea.Send("new comment reaction", new JObject
            {
                ["idComment"] = "1", ["brainstormCode"] = code,
                ["reaction"] = new JArray(new JObject { ["id_react"] = 1, ["id_mb"] = "1" }, new JObject { ["id_react"] = 1, ["id_mb"] = "2" })
            }.ToString());
            run.Until(() => Count(0) == "2", "the count of two");

            run.Do("hover " + List + "/Comment(Clone)");
            // Clicking a chip the player already reacted with removes that reaction. The count
            // goes back to 1, and the outgoing list keeps only member "2".
            run.Do("click " + List + "/Comment(Clone)/Reactions/Reaction(Clone)");
            run.Until(() => Count(0) == "1", "Ada's reaction to go");
            run.Until(() => bea.received.Count(m => (string)m["action"] == "new comment reaction") == 2, "Bea's second message");
            JObject last = JObject.Parse((string)bea.received.Last(m => (string)m["action"] == "new comment reaction")["properties"]);
            Assert.Equal("2", (string)last["reaction"].Single()["id_mb"]);

            bea.Api("/v1/entity/brainstorms/comments/reaction/update.php", ("idReact", "3"), ("idComment", "1"));
            // The peer now holds id_react 1 and 3, which gives two chips. Clicking chip 1 adds the
            // player's reaction, so its count becomes 2.
            bea.Send("new comment reaction", new JObject
            {
                ["idComment"] = "1", ["brainstormCode"] = code,
                ["reaction"] = new JArray(new JObject { ["id_react"] = 1, ["id_mb"] = "2" }, new JObject { ["id_react"] = 3, ["id_mb"] = "2" })
            }.ToString());
            run.Until(() => Player.Commands.Find(List + "/Comment(Clone)/Reactions/Reaction(Clone)[1]") != null, "Bea's laugh");
            run.Do("click " + List + "/Comment(Clone)/Reactions/Reaction(Clone)[1]");
            run.Until(() => Count(1) == "2", "Ada's laugh beside Bea's");
            // Picking another emoji without reopening the menu is expected to add a third chip.
            run.Do("click Canvas/RightPanel/Details/CommentsTab/CommentMenu/Emojis/idea");
            run.Until(() => Player.Commands.Find(List + "/Comment(Clone)/Reactions/Reaction(Clone)[2]") != null, "a third emoji");
        }
    }
}
