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
    static PlayerRun OnBoard(out Peer bea, out string code)
    {
        var run = new PlayerRun();
        run.UntilScene("Login");
        bea = new Peer(run.url, "bea@example.com", "bea-pass");
        string created = bea.Api("/v1/entity/brainstorms/create.php", ("name", "Roadmap"), ("brainstormDate", "2030-01-02 13:05"),
            ("idBrainstormBackground", "1"), ("participant", "[{\"idMb\":1,\"idBrRl\":2}]"), ("imageID", " "));
        code = (string)JObject.Parse(created)["code"];
        bea.Send("brainstorm joined", new JObject { ["code"] = code }.ToString());
        run.LogIn("ada@example.com", "ada-pass");
        run.OpenLobby();
        run.Until(() => Player.Commands.Find("Canvas/Brainstorms/Brainstorm(Clone)") != null, "the widget");
        run.Do("click Canvas/Brainstorms/Brainstorm(Clone)");
        run.Do("click Canvas/RightPanel/Details/Invitation/Answer/Accept");
        run.Until(() => Player.Commands.Find("Canvas/RightPanel/Details/Invitation/Join") != null, "the join button");
        run.Do("click Canvas/RightPanel/Details/Invitation/Join");
        run.UntilScene("Brainstorm-View");
        run.Frames(2);
        return run;
    }

    static NoteGestion[] Notes() => Object.FindObjectsByType<NoteGestion>(FindObjectsSortMode.None).Where(n => n.name == "note(Clone)").ToArray();

    static void CreateNote(PlayerRun run, string text)
    {
        run.Do("click Canvas/NewNote");
        run.Do("type Canvas/Panels/CreateNote/Text " + text);
        run.Do("click Canvas/Panels/CreateNote/Colours/Picker/Colour2");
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
        }
    }
}
