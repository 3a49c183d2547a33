/*
 * Drives the mobile lobby end to end with a real player run and a second member logged in on its
 * own socket. A shared setup has that member organise brainstorms inviting the local player, post
 * a comment, and then log the player in and select the first brainstorm widget. One test walks
 * through a widget's participants and comments, replies to a comment and accepts invitations one
 * widget at a time. The other drives the on-screen keyboard, including emoji insertion, deletion
 * and caret moves, and checks that the sent comment reaches the other member.
 */
using TMPro;
using Xunit;

/// <summary>Jobs 31 and 32: the lobby on a portrait screen and its on-screen keyboard with emoji keys.</summary>
public class MobileTests
{
    /// <summary>
    /// Path of the first cloned brainstorm widget; appending "[1]" addresses the next widget of the
    /// same name.
    /// </summary>
    const string Widget = "Canvas/Brainstorms/Brainstorm(Clone)";

    /// <summary>
    /// Ada, on a portrait screen, selects the brainstorm Bea invited her to (with Bea's comment),
    /// beside the others Bea invited her to.
    /// </summary>
    static PlayerRun Selected(out Peer bea, params string[] others)
    {
        // With mobile set, the run waits for and works in the "- Mobile" variants of the login,
        // dashboard and lobby scenes.
        var run = new PlayerRun(mobile: true);
        run.UntilScene("Login - Mobile");
        bea = new Peer(run.url, "bea@example.com", "bea-pass");
        // Each brainstorm invites member 1 with role 3; only the first one's id is kept, so the
        // comment goes on "Roadmap".
        int id = (int)bea.Organise("Roadmap", 1, 3)["idBrainstorm"];
        foreach (string name in others) bea.Organise(name, 1, 3);
        // The comment is posted before the player logs in, so it is already there when the lobby
        // loads.
        bea.Api("/v1/entity/brainstorms/comments/create.php", ("idBrainstorm", id.ToString()), ("comment", "Hello from Bea"));
        run.LogIn("ada@example.com", "ada-pass");
        run.OpenLobby();
        run.Do("click " + Widget);
        return run;
    }

    [Fact]
    public void EachWidgetCarriesItsParticipantsCommentsAndInvitation()
    {
        using var run = Selected(out Peer bea, "Budget");
        using (bea)
        {
            run.Do("click " + Widget + "/ParticipantsButton");
            // The "[1]" index means this waits for at least two participant rows, not just one.
            run.Until(() => Player.Commands.Find(Widget + "/Participants/Participant(Clone)[1]") != null, "the participants");
            run.Do("click " + Widget + "/CommentsButton");
            run.Until(() => Player.Commands.Find(Widget + "/Comments/Comment(Clone)") != null, "the comments");
            run.Do("hover " + Widget + "/Comments/Comment(Clone)");
            run.Do("click " + Widget + "/CommentMenu/Reply");
            run.Do("type " + Widget + "/Input Agreed");
            run.Do("click " + Widget + "/Send");
            // A second comment row is the reply, which appears without waiting for the other
            // member to get it.
            run.Until(() => Player.Commands.Find(Widget + "/Comments/Comment(Clone)[1]") != null, "the reply, at once");
            // The quote shows the quoted author's names and a shortened start of the quoted text.
            Assert.Equal("BeaMartin \"Hello from ...\"", PlayerRun.Text(Widget + "/Comments/Comment(Clone)[1]/Answer/Quote"));

            Assert.Null(Player.Commands.Find(Widget + "/Join"));
            // Accepting the second widget's invitation must give only that widget a join button;
            // the first one stays without until it is accepted too.
            run.Do("click " + Widget + "[1]/Answer/Accept");
            run.Until(() => Player.Commands.Find(Widget + "[1]/Join") != null, "Budget's join button");
            Assert.Null(Player.Commands.Find(Widget + "/Join"));
            run.Do("click " + Widget + "/Answer/Accept");
            run.Until(() => Player.Commands.Find(Widget + "/Join") != null, "the join button");
        }
    }

    [Fact]
    public void KeyboardTypesDeletesAWholeEmojiAndSends()
    {
        using var run = Selected(out Peer bea);
        using (bea)
        {
            run.Do("click " + Widget + "/Input");
            run.Do("click GameManager/Keyboard/Keys/h");
            run.Do("click GameManager/Keyboard/Keys/i");
            run.Do("click GameManager/Keyboard/ShowEmojis");
            run.Do("click GameManager/Keyboard/Emojis/Category0/Emoji(Clone)");
            var input = PlayerRun.Find<TMP_InputField>(Widget + "/Input");
            // The emoji goes into the text as a sprite tag rather than as a character.
            Assert.Equal("hi<sprite name=\"1f600\">", input.text);
            run.Do("click GameManager/Keyboard/Delete");
            // One press of Delete removes the whole sprite tag, not just its last character.
            Assert.Equal("hi", input.text);
            run.Do("click GameManager/Keyboard/Emojis/Category0/Emoji(Clone)");
            run.Do("click GameManager/Keyboard/Keys/!");
            // A tap between the letters moves the caret: the delete key takes the letter before it.
            input.caretPosition = 1;
            run.Do("click GameManager/Keyboard/Delete");
            // With the caret after "h" in "hi", the emoji and "!", Delete removes the "h" and
            // leaves the rest.
            Assert.Equal("i<sprite name=\"1f600\">!", input.text);
            run.Do("click GameManager/Keyboard/Submit");
            // Submit closes the keyboard; clicking the input again reopens it.
            Assert.Null(Player.Commands.Find("GameManager/Keyboard"));
            run.Do("click " + Widget + "/Input");
            Assert.NotNull(Player.Commands.Find("GameManager/Keyboard"));
            int keys = Player.Commands.Find("GameManager/Keyboard/Emojis/Category0").transform.childCount;
            run.Do("click GameManager/Keyboard/ShowEmojis");
            // Opening the emoji list a second time must not add the category's keys again.
            Assert.Equal(keys, Player.Commands.Find("GameManager/Keyboard/Emojis/Category0").transform.childCount);
            run.Do("click " + Widget + "/Send");
            run.Until(() => bea.Got("new brainstorm comment") != null, "Bea's copy");
            Assert.Equal("i<sprite name=\"1f600\">!", (string)bea.Got("new brainstorm comment")["comment"]);
        }
    }
}
