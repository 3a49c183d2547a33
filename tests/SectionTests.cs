using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Job 25: sections, with Bea in the same room on another device.</summary>
public class SectionTests
{
    const float Unit = 1080 / 16f;

    static string At(float x, float y) => (960 + x * Unit) + " " + (540 + y * Unit);

    static PlayerRun OnBoard(out Peer bea) => BoardTests.OnBoard(out bea, out _);

    static void Pointer(PlayerRun run, string path, string from, params string[] to)
    {
        run.Do("press " + path + " " + from);
        run.Frames(2);
        foreach (string point in to) { run.Do("drag " + point); run.Frames(2); }
        run.Do("release");
        run.Frames(2);
    }

    static SectionObject[] Sections() => Object.FindObjectsByType<SectionObject>(FindObjectsSortMode.None);

    static JObject Last(Peer bea, string action)
    {
        JObject message = bea.received.LastOrDefault(m => (string)m["action"] == action);
        return message == null ? null : JObject.Parse((string)message["properties"]);
    }

    [Fact]
    public void SectionIsDrawnRenamedFilledEmptiedAndDeletedForBoth()
    {
        using var run = OnBoard(out Peer bea);
        using (bea)
        {
            run.Do("click Canvas/SectionMode");
            Pointer(run, "Camera", At(3, 2), At(7, 5));
            run.Until(() => bea.Got("new section") != null, "Bea's section");
            SectionObject section = Sections().Single();
            Assert.Equal(new Vector2(4, 3), section.sectionProperties.size);
            Assert.Equal("1#Section1", (string)bea.Got("new section")["id"]);

            Pointer(run, "Camera", At(6.5f, 2.5f));
            run.Do("click Canvas/SectionPanel/Settings/Modify");
            run.Do("type Canvas/ModifySection/Name Ideas");
            run.Do("click Canvas/ModifySection/Colour2");
            run.Do("click Canvas/ModifySection/Validate");
            run.Until(() => Last(bea, "update section")?["name"] != null, "Bea's rename");
            Assert.Equal("Ideas", ((string)Last(bea, "update section")["name"]).TrimEnd('\u200B'));
            Assert.NotNull(Last(bea, "update section")["color"]);

            run.Do("click Canvas/NewNote");
            run.Do("type Canvas/Panels/CreateNote/Text Inside");
            run.Do("click Canvas/Panels/CreateNote/Confirm");
            run.Until(() => Player.Commands.Find("Notes/note(Clone)") != null, "the note");
            run.Frames(25);
            Pointer(run, "Notes/note(Clone)", At(0, 0), At(2, 1), At(4.5f, 3));
            run.Until(() => Last(bea, "update section")?["childrenInformation"] != null, "the section's children");
            Assert.Equal("1#1", (string)JObject.Parse((string)Last(bea, "update section")["childrenInformation"])["iDList"][0]);
            Assert.Equal(section.notesParentInSection, Object.FindFirstObjectByType<NoteGestion>().transform.parent);

            Pointer(run, "Camera", At(4.5f, 3), At(2, 1), At(-2, -2));
            run.Until(() => JObject.Parse((string)Last(bea, "update section")["childrenInformation"])["iDList"].Count() == 0, "the note to leave");
            Assert.Equal("", (string)Last(bea, "update note")["parentId"]);

            Pointer(run, "Camera", At(6.5f, 2.5f));
            run.Do("click Canvas/SectionPanel/Settings/Delete");
            run.Until(() => bea.Got("destroy section") != null, "Bea's delete");
            run.Until(() => Sections().Length == 0, "the section to go");
            Assert.NotNull(Player.Commands.Find("Notes/note(Clone)"));
        }
    }

    [Fact]
    public void AClickMakesATwoByTwoSectionAndALateJoinerGetsTheSections()
    {
        using var run = OnBoard(out Peer bea);
        using (bea)
        {
            run.Do("click Canvas/SectionMode");
            Pointer(run, "Camera", At(-3, -3));
            run.Until(() => bea.Got("new section") != null, "Bea's section");
            Assert.Equal(new Vector2(2, 2), Sections().Single().sectionProperties.size);

            using var cid = new Peer(run.url, "cid@example.com", "cid-pass");
            string code = Object.FindFirstObjectByType<GameManager>().room.code;
            string id = Object.FindFirstObjectByType<GameManager>().room.idBrainstorm.ToString();
            bea.Api("/v1/entity/brainstorms/update.php", ("idBrainstorm", id), ("participantAdded", "[{\"idMb\":3,\"idBrRl\":3}]"));
            cid.Send("brainstorm joined", new JObject { ["code"] = code }.ToString());
            run.Until(() => cid.Got("new section") != null, "Cid's copy");
            Assert.Equal("1#Section1", (string)cid.Got("new section")["id"]);
        }
    }
}
