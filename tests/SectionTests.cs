/*
 * Tests sections on the shared board with a second member connected over its own socket. Board
 * coordinates are turned into screen pixels, and pointer gestures are played as press, drag and
 * release with frames between each step. Each test then checks the local scene and the last
 * messages the other member received. The tests cover drawing, renaming, filling, emptying and
 * deleting a section, as well as the other member moving notes between sections. They also cover a
 * late joiner receiving a section with its notes and a single click making a default-sized
 * section.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Job 25: sections, with Bea in the same room on another device.</summary>
public class SectionTests
{
    /// <summary>
    /// Screen pixels per board unit: 1080 / 16 = 67.5.
    /// </summary>
    const float Unit = 1080 / 16f;

    /// <summary>
    /// Turns a board point into screen pixels around the centre (960, 540); for example, At(3, 2)
    /// gives "1162.5 675".
    /// </summary>
    static string At(float x, float y) => (960 + x * Unit) + " " + (540 + y * Unit);

    static PlayerRun OnBoard(out Peer bea) => BoardTests.OnBoard(out bea, out _);

    /// <summary>
    /// Gives each step two frames so the handlers see the press, every drag point and the release
    /// in turn; with no drag points the gesture is a tap.
    /// </summary>
    internal static void Pointer(PlayerRun run, string path, string from, params string[] to)
    {
        run.Do("press " + path + " " + from);
        run.Frames(2);
        foreach (string point in to) { run.Do("drag " + point); run.Frames(2); }
        run.Do("release");
        run.Frames(2);
    }

    static SectionObject[] Sections() => Object.FindObjectsByType<SectionObject>(FindObjectsSortMode.None);

    /// <summary>A section's children as a player sends them: the ids, and each one's place in the section.</summary>
    static string Children(params (string id, Vector3 at)[] children) => new JObject
    {
        ["iDList"] = new JArray(children.Select(c => c.id)),
        ["positionList"] = new JArray(children.Select(c => new JObject { ["x"] = c.at.x, ["y"] = c.at.y, ["z"] = c.at.z }))
    }.ToString();

    /// <summary>
    /// Unlike Peer.Got, which takes the first message of an action, this takes the latest one, so
    /// repeated updates can be followed.
    /// </summary>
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
            // Dragging from (3, 2) to (7, 5) in section mode draws a section 4 wide and 3 high.
            Pointer(run, "Camera", At(3, 2), At(7, 5));
            run.Until(() => bea.Got("new section") != null, "Bea's section");
            SectionObject section = Sections().Single();
            Assert.Equal(new Vector2(4, 3), section.sectionProperties.size);
            Assert.Equal("1#Section1", (string)bea.Got("new section")["id"]);

            // A tap at (6.5, 2.5) falls inside the section spanning x 3 to 7 and y 2 to 5, which
            // opens its panel.
            Pointer(run, "Camera", At(6.5f, 2.5f));
            run.Do("click Canvas/SectionPanel/Settings/Modify");
            run.Do("type Canvas/ModifySection/Name Ideas");
            run.Do("click Canvas/ModifySection/Colour2");
            run.Do("click Canvas/ModifySection/Validate");
            run.Until(() => Last(bea, "update section")?["name"] != null, "Bea's rename");
            // Zero-width spaces are trimmed off the end before the name is compared.
            Assert.Equal("Ideas", ((string)Last(bea, "update section")["name"]).TrimEnd('\u200B'));
            Assert.NotNull(Last(bea, "update section")["color"]);

            run.Do("click Canvas/NewNote");
            run.Do("type Canvas/Panels/CreateNote/Text Inside");
            run.Do("click Canvas/Panels/CreateNote/Confirm");
            run.Until(() => Player.Commands.Find("Notes/note(Clone)") != null, "the note");
            // The frames let the new note settle before it is dragged.
            run.Frames(25);
            // The note is dragged from the board centre to (4.5, 3), inside the section, which
            // makes it one of the section's children.
            Pointer(run, "Notes/note(Clone)", At(0, 0), At(2, 1), At(4.5f, 3));
            run.Until(() => Last(bea, "update section")?["childrenInformation"] != null, "the section's children");
            Assert.Equal("1#1", (string)JObject.Parse((string)Last(bea, "update section")["childrenInformation"])["iDList"][0]);
            NoteGestion note = Object.FindFirstObjectByType<NoteGestion>();
            Assert.Equal(section.notesParentInSection, note.transform.parent);


            // The drag starts on the note's position at (4.5, 3) and ends at (-2, -2), outside the
            // section, so the note leaves it.
            Pointer(run, "Camera", At(4.5f, 3), At(2, 1), At(-2, -2));
            run.Until(() => JObject.Parse((string)Last(bea, "update section")["childrenInformation"])["iDList"].Count() == 0, "the note to leave");
            // An empty parentId marks a note that is in no section.
            Assert.Equal("", (string)Last(bea, "update note")["parentId"]);

            // Bea puts the note in, takes it out and puts it back.
            foreach (string[] ids in new[] { new[] { "1#1" }, new string[0], new[] { "1#1" } })
            {
                bea.Send("update section", new JObject { ["id"] = "1#Section1", ["childrenInformation"] = Children(ids.Select(id => (id, Vector3.zero)).ToArray()) }.ToString());
                // The note must be under the section's notes parent exactly when the list the
                // other member sent holds its id.
                run.Until(() => (note.transform.parent == section.notesParentInSection) == (ids.Length == 1), "Bea's move of the note");
            }

            Pointer(run, "Camera", At(6.5f, 2.5f));
            run.Do("click Canvas/SectionPanel/Settings/Delete");
            run.Until(() => bea.Got("destroy section") != null, "Bea's delete");
            run.Until(() => Sections().Length == 0, "the section to go");
            // Deleting a section keeps the notes that were on the board.
            Assert.NotNull(Player.Commands.Find("Notes/note(Clone)"));
        }
    }

    /// <summary>An empty section of Bea's, 6 by 4 around the point (x, 0).</summary>
    static void BeaSection(Peer bea, string id, float x) => bea.Send("new section", new JObject
    {
        ["id"] = id, ["name"] = "Bea's", ["color"] = "#FFFFFFFF", ["position"] = new JObject { ["x"] = x, ["y"] = 0, ["z"] = 1 },
        ["size"] = new JObject { ["x"] = 6, ["y"] = 4 }, ["childrenInformation"] = Children()
    }.ToString());

    /// <summary>Bea's section, 6 by 4 around the board's centre, holding her notes "2#1" and "2#2".</summary>
    static void BeaSectionWithTwoNotes(Peer bea)
    {
        // A section centred at x 0 and 6 by 4 spans x -3 to 3 and y -2 to 2, so notes at (1.5, 1)
        // and (-1.5, -1) lie inside it.
        BeaSection(bea, "2#Section1", 0);
        var inside = new[] { ("2#1", new Vector3(1.5f, 1, -1)), ("2#2", new Vector3(-1.5f, -1, -1)) };
        foreach (var (id, at) in inside)
        {
            BoardTests.BeaNote(bea, id, "Idea " + id);
            // Each note is given its position, then its parent, and the section's child list is
            // sent last with both notes.
            bea.Send("release note", new JObject { ["id"] = id, ["position"] = new JObject { ["x"] = at.x, ["y"] = at.y, ["z"] = at.z } }.ToString());
            bea.Send("update note", new JObject { ["id"] = id, ["parentId"] = "2#Section1" }.ToString());
        }
        bea.Send("update section", new JObject { ["id"] = "2#Section1", ["childrenInformation"] = Children(inside) }.ToString());
    }

    /// <summary>Ada on the board once Bea's section with its two notes has arrived.</summary>
    static PlayerRun WithBeasSection(out Peer bea, out SectionObject section)
    {
        // The setup delegate sends the other member's section before the local player's board is
        // checked, so the section and its notes arrive as they would for a late joiner.
        var run = BoardTests.OnBoard(out bea, out _, BeaSectionWithTwoNotes);
        run.Until(() => Sections().Length == 1 && Sections()[0].notesParentInSection.childCount == 2, "Bea's section with its notes");
        section = Sections().Single();
        return run;
    }

    [Fact]
    public void NotesBeaMovesToAnotherSectionLeaveTheFirstOnesList()
    {
        using var run = WithBeasSection(out Peer bea, out SectionObject first);
        using (bea)
        {
            BeaSection(bea, "2#Section2", 10);
            // The second section, at x 10, claims both notes, which must leave the first section's
            // transform.
            bea.Send("update section", new JObject { ["id"] = "2#Section2", ["childrenInformation"] = Children(("2#1", Vector3.zero), ("2#2", Vector3.one)) }.ToString());
            run.Until(() => first.notesParentInSection.childCount == 0, "the notes to move");
            bea.Send("update section", new JObject { ["id"] = "2#Section1", ["childrenInformation"] = Children() }.ToString());
            // Once the first section's list is emptied, both its id list and its position list
            // must be empty.
            run.Until(() => first.sectionProperties.childrenInformation.iDList.Count < 2, "Bea's update");
            Assert.Empty(first.sectionProperties.childrenInformation.iDList);
            Assert.Empty(first.sectionProperties.childrenInformation.positionList);
        }
    }

    [Fact]
    public void ALateJoinerGetsTheSectionsWithTheirNotesAndAClickMakesATwoByTwoSection()
    {
        using var run = WithBeasSection(out Peer bea, out SectionObject beas);
        using (bea)
        {
            run.Frames(25);
            // Dragging from note "2#1" at (1.5, 1) out to (6, 1), beyond the section's right edge
            // at x 3, leaves "2#2" as the only child.
            Pointer(run, "Camera", At(1.5f, 1), At(3, 1), At(6, 1));
            run.Until(() => Last(bea, "update section")?["childrenInformation"] != null, "the section's children");
            Assert.Equal(new[] { "2#2" }, JObject.Parse((string)Last(bea, "update section")["childrenInformation"])["iDList"].Select(i => (string)i));

            bea.Send("destroy section", new JObject { ["id"] = "2#Section1" }.ToString());
            // A destroyed Unity object compares as false, so this waits for the section object to
            // be destroyed.
            run.Until(() => !beas, "Bea's section to go");
            // Destroying the section leaves both of its notes on the board.
            Assert.Equal(2, Object.FindObjectsByType<NoteGestion>(FindObjectsSortMode.None).Count(n => n.name == "note(Clone)"));

            run.Do("click Canvas/SectionMode");
            // A tap with no drag in section mode makes a section of the default 2 by 2 size.
            Pointer(run, "Camera", At(-5, -5));
            run.Until(() => bea.Got("new section") != null, "Ada's section");
            Assert.Equal(new Vector2(2, 2), Sections().Single().sectionProperties.size);
        }
    }
}
