/*
 * Plays the shared board between two clients. Ada is the player, driven by PlayerRun commands and
 * inspected through scene objects. Bea is a Peer on another connection who sends room events and
 * records what reaches her. OnBoard builds the room in a set order: the brainstorm is created, Bea
 * joins the room, an optional hook lets her act, then Ada logs in, answers her invitation if she
 * has one, and joins. Anything Bea sends in the hook is therefore already on the board when Ada
 * arrives. Each test then acts on one side and uses run.Until to wait for the effect on the other,
 * checking Bea's messages by event name with bea.Got, or Ada's notes as NoteGestion objects.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 18 to 24 and 27 to 30: the board, with Bea in the same room on another device.</summary>
public class BoardTests
{
    /// <summary>Ada (the player) joins a brainstorm that Bea organises; Bea joins the room too.</summary>
    internal static PlayerRun OnBoard(out Peer bea, out string code, System.Action<Peer> before = null, bool adaOrganises = false, int adaRole = 2)
    {
        var run = new PlayerRun();
        run.UntilScene("Login");
        // Bea's Peer goes back to the caller, which disposes it. The organiser Peer below, Ada on
        // a second device, only creates the brainstorm and is disposed when OnBoard returns; when
        // Bea organises it is null, which using allows.
        bea = new Peer(run.url, "bea@example.com", "bea-pass");
        using Peer organiser = adaOrganises ? new Peer(run.url, "ada@example.com", "ada-pass") : null;
        // When Ada organises, her own Peer creates the brainstorm with 2 and 2; otherwise Bea
        // creates it with 1 and adaRole, so callers can change what Ada is given.
        JObject created = (organiser ?? bea).Organise("Roadmap", adaOrganises ? 2 : 1, adaOrganises ? 2 : adaRole);
        code = (string)created["code"];
        // With Ada organising, Bea first sets her invitation state to 2 through the API, before
        // she joins the room. That state is named Accepté in the Store's tables.
        if (adaOrganises) bea.Api("/v1/entity/brainstorms/participants/updateInvState.php", ("idBrainstorm", (string)created["idBrainstorm"]), ("idInvState", "2"));
        // Bea joins the room by its code before the hook runs, so the events she sends there reach
        // the room ahead of Ada.
        bea.Send("brainstorm joined", new JObject { ["code"] = code }.ToString());
        before?.Invoke(bea);
        run.LogIn("ada@example.com", "ada-pass");
        run.OpenLobby();
        run.Until(() => Player.Commands.Find("Canvas/Brainstorms/Brainstorm(Clone)") != null, "the widget");
        run.Do("click Canvas/Brainstorms/Brainstorm(Clone)");
        // As organiser Ada has no invitation to answer; as a guest she must accept before the Join
        // button appears.
        if (!adaOrganises) run.Do("click Canvas/RightPanel/Details/Invitation/Answer/Accept");
        run.Until(() => Player.Commands.Find("Canvas/RightPanel/Details/Invitation/Join") != null, "the join button");
        run.Do("click Canvas/RightPanel/Details/Invitation/Join");
        run.UntilScene("Brainstorm-View");
        run.Frames(2);
        return run;
    }

    /// <summary>
    /// Only instantiated notes count: NoteGestion objects not named note(Clone) are left out.
    /// </summary>
    static NoteGestion[] Notes() => Object.FindObjectsByType<NoteGestion>(FindObjectsSortMode.None).Where(n => n.name == "note(Clone)").ToArray();

    /// <summary>
    /// Always picks Colour2 and Shape1; the first test shows these going out as #8CD966FF and
    /// shapeIndex 1.
    /// </summary>
    internal static void CreateNote(PlayerRun run, string text)
    {
        run.Do("click Canvas/NewNote");
        run.Do("type Canvas/Panels/CreateNote/Text " + text);
        run.Do("click Canvas/Panels/CreateNote/Colour2");
        run.Do("click Canvas/Panels/CreateNote/Shape1");
        run.Do("click Canvas/Panels/CreateNote/Confirm");
    }

    [Fact]
    public void NewNoteIsSentWithItsTextColourShapeAndName()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            run.Do("click Canvas/NewNote");
            run.Frames(1);
            // With no text typed yet, Confirm must be disabled.
            Assert.False(PlayerRun.Find<Button>("Canvas/Panels/CreateNote/Confirm").interactable);
            CreateNote(run, "Ship it");
            run.Until(() => Notes().Length == 1, "the note");
            Assert.Equal("Ship it", Notes()[0].GetComponentsInChildren<TextMeshPro>().First(t => t.name == "NoteTMP").text);
            run.Until(() => bea.Got("new note") != null, "Bea's note");
            JToken sent = bea.Got("new note");
            Assert.Equal("Ship it", (string)sent["text"]);
            Assert.Equal(1, (int)sent["shapeIndex"]);
            Assert.Equal("1#1", (string)sent["id"]);
            Assert.Equal("#8CD966FF", (string)sent["color"]);

            // A corner peeled straight to the side publishes the note too.
            run.Do("click Canvas/NewNote");
            run.Do("type Canvas/Panels/CreateNote/Text Peeled");
            // The handle is dragged 600 px along x with no vertical movement, and Confirm is never
            // clicked.
            SectionTests.Pointer(run, "Canvas/Panels/CreateNote/Effect/Handles/TopLeft", "0 0", "600 0");
            run.Until(() => Notes().Length == 2, "the peeled note");
        }
    }

    static string Label(NoteGestion note, string name) => note.GetComponentsInChildren<TextMeshPro>().First(t => t.name == name).text;

    /// <summary>Bea's note, as her player sends it (new, or shown again).</summary>
    internal static void BeaNote(Peer bea, string id, string text, string action = "new note") => bea.Send(action, new JObject
    {
        ["id"] = id, ["position"] = new JObject { ["x"] = 3, ["y"] = 2, ["z"] = 0 }, ["isVisible"] = true, ["isAnonymous"] = action == "anonymous note", ["text"] = text,
        ["textColor"] = "#1A1A1AFF", ["color"] = "#FFEB3BFF", ["shapeIndex"] = 2, ["creatorName"] = "Bea", ["creatorNameColor"] = "#1A1A1AB3",
        ["parentId"] = "", ["reactionListWrapper"] = new JObject { ["reactionList"] = new JArray() }
    }.ToString());

    [Fact]
    public void ArrivingDrawsTheNotesAlreadyOnTheBoard()
    {
        // The hook sends Bea's note before Ada logs in, so this checks what Ada draws from the
        // board on arrival, not a live event.
        using var run = OnBoard(out Peer bea, out string code, b => BeaNote(b, "2#1", "Already here"));
        using (bea)
        {
            run.Until(() => Notes().Length == 1, "Bea's note");
            NoteGestion note = Notes()[0];
            Assert.Equal("Already here", Label(note, "NoteTMP"));
            Assert.Equal("Bea", Label(note, "NameTMP"));
            Assert.Equal(new Vector3(3, 2, 0), note.transform.localPosition);
            // #FFEB3BFF read byte by byte gives 255, 235, 59, 255; comparing as Color32 sidesteps
            // float differences.
            Assert.Equal(new Color32(255, 235, 59, 255), (Color32)note.GetComponent<SpriteRenderer>().color);
        }
    }

    /// <summary>Presses the note at its place on screen and lets go, which opens its settings.</summary>
    internal static void Select(PlayerRun run, NoteGestion note)
    {
        // The note's world position is turned into screen pixels so the press lands on it wherever
        // the camera is. Two frames on each side keep this a short press, unlike the twenty-frame
        // hold used on a reaction.
        Vector3 screen = Camera.main.WorldToScreenPoint(note.transform.position);
        run.Do($"press Notes/note(Clone) {screen.x} {screen.y}");
        run.Frames(2);
        run.Do("release");
        run.Frames(2);
    }

    [Fact]
    public void EditedNoteIsSentWithTheChangedTextAndColour()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            CreateNote(run, "Ship it");
            run.Until(() => Notes().Length == 1, "the note");
            Select(run, Notes()[0]);
            run.Do("click Canvas/NotePanel/Settings/Modify");
            run.Do("type Canvas/Panels/ModifyNote/Body/ModifierTextNote Ship it now");
            run.Do("click Canvas/Panels/ModifyNote/Body/Colour4");
            run.Do("click Canvas/Panels/ModifyNote/Body/Confirm");
            run.Until(() => bea.Got("update note") != null, "Bea's update");
            JToken sent = bea.Got("update note");
            Assert.Equal("Ship it now", (string)sent["text"]);
            Assert.Equal("#F28099FF", (string)sent["color"]);
            // Only the changed fields go out: the update carries no position.
            Assert.Null(sent["position"]);
            Assert.Equal("Ship it now", Label(Notes()[0], "NoteTMP"));

            // Bea's update names only the shape, and the test expects index 3 to draw the heart
            // sprite.
            bea.Send("update note", new JObject { ["id"] = "1#1", ["shapeIndex"] = 3 }.ToString());
            run.Until(() => Notes()[0].GetComponent<SpriteRenderer>().sprite.name == "heart", "Bea's shape");
        }
    }

    [Fact]
    public void DraggedNoteIsSentWhileMovingAndReleasedAtTheEnd()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            CreateNote(run, "Move me");
            run.Until(() => Notes().Length == 1, "the note");
            run.Do("click Canvas/NewNote");
            run.Do("click Canvas/Panels/CreateNote/Close");
            run.Frames(25);
            // 960 540 is the middle of the 1920×1080 screen, where the new note is expected. At
            // 16/1080 world units per pixel, the drag of 135 px right and 68 px up is 2 and about
            // 1.007 units, the x 2, y 1 checked below.
            run.Do("press Notes/note(Clone) 960 540");
            run.Frames(2);
            run.Do("drag 1095 608");
            run.Frames(2);
            run.Do("release");
            run.Until(() => bea.Got("release note") != null, "Bea's release");
            // The update note Bea received was sent mid-drag with isPicked true; the release note
            // closes the drag with isPicked false.
            JToken moving = bea.Got("update note");
            Assert.True((bool)moving["isPicked"]);
            Assert.Equal(2, (double)moving["position"]["x"], 1);
            Assert.Equal(1, (double)moving["position"]["y"], 1);
            Assert.False((bool)bea.Got("release note")["isPicked"]);

            // Bea hides the moved note: it leaves Ada's board and backlog.
            bea.Send("hide note", new JObject { ["id"] = "1#1", ["isVisible"] = false, ["parentId"] = "" }.ToString());
            run.Until(() => Notes().Length == 0, "the note to go");
            // A note Bea hid is expected to be missing from Ada's backlog too, unlike Ada's own
            // hidden note in the next test.
            run.Do("click Canvas/Open");
            run.Frames(5);
            Assert.Null(Player.Commands.Find("Canvas/Backlog/List/NoteView(Clone)"));
        }
    }

    [Fact]
    public void HiddenNoteStaysInTheBacklogAndCanBeShownAgain()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            CreateNote(run, "Hide me");
            run.Until(() => Notes().Length == 1, "the note");
            Select(run, Notes()[0]);
            // Delete hides rather than removes: Bea gets hide note and the note stays listed in
            // Ada's backlog.
            run.Do("click Canvas/NotePanel/Settings/Delete");
            run.Until(() => bea.Got("hide note") != null, "Bea's hide");
            run.Until(() => Notes().Length == 0, "the note to go");
            run.Do("click Canvas/Open");
            run.Until(() => Player.Commands.Find("Canvas/Backlog/List/NoteView(Clone)") != null, "the backlog entry");
            Assert.Equal("Hide me", PlayerRun.Text("Canvas/Backlog/List/NoteView(Clone)/Text"));
            run.Do("click Canvas/Backlog/List/NoteView(Clone)");
            Assert.Equal("Show note", PlayerRun.Text("Canvas/Backlog/Options/ShowHide/Label"));
            run.Do("click Canvas/Backlog/Options/ShowHide");
            run.Until(() => bea.Got("show note") != null, "Bea's show");
            run.Until(() => Notes().Length == 1, "the note again");

            BeaNote(bea, "2#1", "Bea's");
            run.Until(() => Notes().Length == 2, "Bea's note");
            bea.Send("hide note", new JObject { ["id"] = "2#1", ["isVisible"] = false, ["parentId"] = "" }.ToString());
            run.Until(() => Notes().Length == 1, "Bea's note to go");
            BeaNote(bea, "2#1", "Bea's", "show note");
            run.Until(() => Notes().Length == 2, "Bea's note again");
            // Index 1 is the second backlog entry, Bea's note; for another member's note the test
            // expects no show or hide option.
            run.Do("click Canvas/Backlog/List/NoteView(Clone)[1]");
            Assert.Null(Player.Commands.Find("Canvas/Backlog/Options/ShowHide"));
        }
    }

    [Fact]
    public void ReactionsAreSentCountedAndRemoved()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            CreateNote(run, "React");
            run.Until(() => Notes().Length == 1, "the note");
            Select(run, Notes()[0]);
            run.Do("click Canvas/NotePanel/Settings/Emojis/love");
            run.Until(() => bea.Got("new reaction") != null, "Bea's reaction");
            // reactionListWrapper travels as a JSON string inside the message, so it is parsed a
            // second time; love is expected as reactionIndex 1.
            var wrapper = JObject.Parse((string)bea.Got("new reaction")["reactionListWrapper"]);
            Assert.Equal(1, (int)wrapper["reactionList"][0]["reactionIndex"]);
            string count = "Notes/note(Clone)/Reactions/Reaction(Clone)/Count";
            Assert.Equal("1", PlayerRun.Find<TextMeshPro>(count).text);

            // Bea sends the list back with both members, 1 and 2, and the count on Ada's note must
            // follow it to 2.
            wrapper["reactionList"][0]["usersId"] = new JArray("1", "2");
            bea.Send("new reaction", new JObject { ["id"] = "1#1", ["reactionListWrapper"] = wrapper.ToString() }.ToString());
            run.Until(() => PlayerRun.Find<TextMeshPro>(count).text == "2", "a count of two");

            Vector3 held = Camera.main.WorldToScreenPoint(Player.Commands.Find("Notes/note(Clone)/Reactions/Reaction(Clone)").transform.position);
            run.Do($"press Notes/note(Clone)/Reactions/Reaction(Clone) {held.x} {held.y}");
            // Holding for twenty frames instead of two opens the list of members who reacted,
            // expected in the order sent.
            run.Frames(20);
            run.Do("release");
            run.Frames(2);
            Assert.Equal(new[] { "1", "2" }, Player.Commands.Find("Canvas/NotePanel/ReactionUsers/List").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));

            // Choosing love again removes Ada's reaction, so the count drops back to 1.
            Select(run, Notes()[0]);
            run.Do("click Canvas/NotePanel/Settings/Emojis/love");
            run.Until(() => PlayerRun.Find<TextMeshPro>(count).text == "1", "Ada's reaction to go");

            // Bea adds three more (the fourth hides behind "show more"), then the first goes.
            var shown = new JArray(wrapper["reactionList"][0]);
            shown[0]["usersId"] = new JArray("2");
            foreach (int index in new[] { 0, 2, 3, -1 })
            {
                if (index < 0) shown.RemoveAt(0);
                else shown.Add(new JObject { ["reactionIndex"] = index, ["usersId"] = new JArray("2") });
                bea.Send("new reaction", new JObject { ["id"] = "1#1", ["reactionListWrapper"] = new JObject { ["reactionList"] = shown }.ToString() }.ToString());
                run.Until(() => Notes()[0].GetComponentsInChildren<ReactionObject>(true).Count(r => r) == shown.Count, "Bea's reactions");
            }
            run.Frames(2);
            // Counting only active components, all three remaining reactions are expected to show.
            Assert.Equal(3, Notes()[0].GetComponentsInChildren<ReactionObject>().Length);
        }
    }

    [Fact]
    public void OthersNotesGiveOnlyTheRightsOfTheRole()
    {
        using var run = OnBoard(out Peer bea, out string code, b => BeaNote(b, "2#1", "Bea's"));
        using (bea)
        {
            run.Until(() => Notes().Length == 1, "Bea's note");
            NoteGestion note = Notes()[0];
            // Ada's role loses the rights to modify and to move.
            BrainstormActions role = Object.FindFirstObjectByType<GameManager>().userRole;
            role.modification = role.move = false;
            // A drag of 135 px right is 135 × 16/1080 = 2 world units, so a note free to move goes
            // from x 3 to 5.
            void Drag()
            {
                Vector3 screen = Camera.main.WorldToScreenPoint(note.transform.position);
                SectionTests.Pointer(run, "Notes/note(Clone)", $"{screen.x} {screen.y}", $"{screen.x + 135} {screen.y}");
            }
            // With move off, the drag must leave the note at 3,2,0. The press opens its settings
            // with Delete but without Modify.
            Drag();
            Assert.Equal(new Vector3(3, 2, 0), note.transform.localPosition);
            Assert.Null(Player.Commands.Find("Canvas/NotePanel/Settings/Modify"));
            Assert.NotNull(Player.Commands.Find("Canvas/NotePanel/Settings/Delete"));

            // Now delete is off and move on: neither button shows, and the same drag moves the
            // note to x 5.
            role.delete = false;
            role.move = true;
            Select(run, note);
            Assert.Null(Player.Commands.Find("Canvas/NotePanel/Settings/Modify"));
            Assert.Null(Player.Commands.Find("Canvas/NotePanel/Settings/Delete"));
            Drag();
            Assert.Equal(5, note.transform.localPosition.x, 1);
        }
    }

    [Fact]
    public void AnonymousNoteReachesTheOrganisersNotificationAndApprovalPanel()
    {
        using var run = OnBoard(out Peer bea, out string code, adaOrganises: true);
        using (bea)
        {
            BeaNote(bea, "2#1", "Secret idea", "anonymous note");
            run.Until(() => Player.Commands.Find("Canvas/Notification(Clone)") != null, "the notification");
            Assert.Equal("new anonymous note", PlayerRun.Text("Canvas/Notification(Clone)/Text"));
            run.Do("click Canvas/Notification(Clone)/Open");
            Assert.Equal("Secret idea", PlayerRun.Text("Canvas/AnonymousPanel/Layout/Note/Text"));
            // Until the organiser confirms, the anonymous note is not put on the board.
            Assert.Empty(Notes());

            BeaNote(bea, "2#2", "Second secret", "anonymous note");
            // A second anonymous note raises the badge to 2 while the panel still shows the first.
            run.Until(() => PlayerRun.Text("Canvas/Notification(Clone)/Badge/Number") == "2", "the second notification");
            // Confirming sends the first note, 2#1, to the board as Anonymous and to Bea as a new
            // note marked anonymous. The panel then moves on to the second note.
            run.Do("click Canvas/AnonymousPanel/Confirm");
            run.Until(() => Notes().Length == 1, "the confirmed note");
            Assert.Equal("Anonymous", Label(Notes()[0], "NameTMP"));
            run.Until(() => bea.Got("new note") != null, "Bea's copy");
            Assert.Equal("2#1", (string)bea.Got("new note")["id"]);
            Assert.True((bool)bea.Got("new note")["isAnonymous"]);
            Assert.Equal("Second secret", PlayerRun.Text("Canvas/AnonymousPanel/Layout/Note/Text"));
        }
    }

    [Fact]
    public void AnonymousNoteGoesToTheOrganiserOnly()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            // Panning first moves the camera about 4.44 units right (300 × 16/1080), so the x the
            // organiser gets is checked against the camera rather than zero.
            SectionTests.Pointer(run, "Camera", "960 540", "660 540");
            run.Do("click Canvas/NewNote");
            run.Do("click Canvas/Panels/CreateNote/Anonymous/Anonymous");
            run.Do("type Canvas/Panels/CreateNote/Text Nobody knows");
            run.Do("click Canvas/Panels/CreateNote/Confirm");
            // Ada is not the organiser here, so her note goes to Bea as anonymous note and is not
            // drawn on Ada's own board.
            run.Until(() => bea.Got("anonymous note") != null, "the organiser's copy");
            Assert.True((bool)bea.Got("anonymous note")["isAnonymous"]);
            Assert.Equal("1#1", (string)bea.Got("anonymous note")["id"]);
            Assert.Equal(Camera.main.transform.position.x, (float)bea.Got("anonymous note")["position"]["x"], 2);
            Assert.Empty(Notes());
        }
    }

    [Fact]
    public void SavedUserNameIsSentAndCarriedByNewNotes()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            run.Do("type Canvas/UserName/Name Ada R");
            run.Do("click Canvas/UserName/Save");
            CreateNote(run, "Named");
            run.Until(() => bea.Got("new note") != null, "Bea's note");
            // The name saved in the UserName field is what the next note carries as creatorName.
            Assert.Equal("Ada R", (string)bea.Got("new note")["creatorName"]);
        }
    }

    [Fact]
    public void OrganiserSavesTheWholeBoardOnTheDevice()
    {
        using var run = OnBoard(out Peer bea, out string code, b => BeaNote(b, "2#1", "Keep me"), adaOrganises: true);
        using (bea)
        {
            // The save button is expected only for the organiser, so the test waits until it
            // exists.
            run.Until(() => Player.Commands.Find("Canvas/Administrator/Save") != null, "the save button");
            run.Do("click Canvas/Administrator/Save");
            // The board is expected under the PlayerPrefs key brainstorm QUADARIA, as a JSON array
            // of notes with Bea's first.
            run.Until(() => PlayerPrefs.HasKey("brainstorm QUADARIA"), "the saved board");
            Assert.Equal("Keep me", (string)JArray.Parse(PlayerPrefs.GetString("brainstorm QUADARIA"))[0]["text"]);
        }
    }

    [Fact]
    public void DarkModeRecoloursAndIsKeptForNextTime()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            Color light = Camera.main.backgroundColor;
            run.Do("click Canvas/Theme/Toggle");
            // The choice is stored at once as Mode 1 in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("Mode"));
            Assert.NotEqual(light, Camera.main.backgroundColor);
            Assert.NotEqual(Color.white, PlayerRun.Find<Image>("Canvas/Header").color);
        }
    }

    [Fact]
    public void CameraPansAndPinchZoomsWithinTheBoard()
    {
        using var run = OnBoard(out Peer bea, out string code);
        using (bea)
        {
            // At 1920×1080 with an orthographic size of 8, one pixel is 16/1080 world units.
            // Dragging 300 px left therefore pans the camera 300 × 16/1080 ≈ 4.44 units right.
            run.Do("press Camera 960 540");
            run.Frames(2);
            run.Do("drag 660 540");
            run.Frames(3);
            run.Do("release");
            run.Frames(2);
            Assert.Equal(300 * 16f / 1080, Camera.main.transform.position.x, 2);
            run.Do("press Camera 960 540");
            run.Frames(2);
            // A drag far past the edge clamps the camera so its right edge sits on boardMax.x,
            // with a half-width of 8 × 1920/1080 ≈ 14.22 units.
            run.Do("drag -90000 540");
            run.Frames(3);
            run.Do("release");
            run.Frames(2);
            CameraController controller = Camera.main.GetComponent<CameraController>();
            Assert.Equal(controller.boardMax.x - 8f * 1920 / 1080, Camera.main.transform.position.x, 2);

            // Fingers start 120 px apart and spread to 1800 px in steps of 200. Zooming in shrinks
            // orthographicSize until it stops at minZoom.
            run.Do("pinch 900 540 1020 540");
            run.Frames(2);
            for (int gap = 200; gap <= 1800; gap += 200)
            {
                run.Do($"pinch {960 - gap / 2} 540 {960 + gap / 2} 540");
                run.Frames(2);
            }
            run.Do("release");
            run.Frames(2);
            Assert.Equal(controller.minZoom, Camera.main.orthographicSize);
        }
    }
}
