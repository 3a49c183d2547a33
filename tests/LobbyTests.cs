/*
 * UI tests for the lobby's brainstorm widgets: listing, creating, editing, deleting, answering
 * invitations, photos and joining. InLobby has a Peer organise the named brainstorms before the
 * player logs in and opens the lobby. Widgets reads the BrainstormInfo components, and Create
 * fills in and validates the creation panel. The other device's side is simulated by peer API
 * calls followed by peer.Send, and checked through the messages that peer.Got finds.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 8 to 13, 16 and 17: the lobby's brainstorms, with a second member on another device.</summary>
public class LobbyTests
{
    /// <summary>
    /// The dd-MM-yyyy format is the one typed into the Date field. The creation test parses it back
    /// the same way to build the expected UTC value.
    /// </summary>
    static string Tomorrow => DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");

    /// <summary>
    /// Each name in invitations becomes a brainstorm organised by the peer, and all of them exist
    /// before login.
    /// </summary>
    static PlayerRun InLobby(out Peer bea, params string[] invitations)
    {
        var run = new PlayerRun();
        run.UntilScene("Login");
        bea = new Peer(run.url, "bea@example.com", "bea-pass");
        foreach (string name in invitations) bea.Organise(name, 1, 3);
        run.LogIn("ada@example.com", "ada-pass");
        run.OpenLobby();
        return run;
    }

    /// <summary>
    /// Widgets come back in hierarchy order, and the tests use these indexes alongside
    /// Brainstorm(Clone)[i] paths.
    /// </summary>
    static BrainstormInfo[] Widgets() => Player.Commands.Find("Canvas/Brainstorms").GetComponentsInChildren<BrainstormInfo>();

    /// <summary>Creates a brainstorm from the panel: theme, tomorrow 14:35, the second background, Bea invited (or not).</summary>
    static void Create(PlayerRun run, string theme, bool inviteBea = true)
    {
        run.Do("click Canvas/Create");
        // The member rows load asynchronously. Toggling Member(Clone)[0], the peer, needs them to
        // exist.
        run.Until(() => Player.Commands.Find("Canvas/CreatePanel/Members/Member(Clone)") != null, "the members");
        run.Do("type Canvas/CreatePanel/Theme " + theme);
        run.Do("type Canvas/CreatePanel/Date " + Tomorrow);
        // The creation test expects picks 14 and 7 to give 14:35, and Next to choose background 2.
        run.Do("pick Canvas/CreatePanel/Hour 14");
        run.Do("pick Canvas/CreatePanel/Minute 7");
        run.Do("click Canvas/CreatePanel/BackgroundChooser/Next");
        if (inviteBea) run.Do("toggle Canvas/CreatePanel/Members/Member(Clone)[0]/Invite on");
        run.Do("click Canvas/CreatePanel/Validate");
        // Success is taken to mean a widget whose properties.name equals the theme.
        run.Until(() => Widgets().Any(w => w.properties.name == theme), "the new widget");
    }

    [Fact]
    public void ListShowsEachBrainstormWithLocalDateAndToolOnlyForTheOrganiser()
    {
        using var run = InLobby(out Peer bea, "Roadmap");
        using (bea)
        {
            run.Until(() => Widgets().Length == 1, "the widget");
            BrainstormInfo widget = Widgets()[0];
            Assert.Equal("Roadmap", widget.brainstormName.text);
            Assert.Equal("Bea Martin", widget.organisatorName.text);
            // The peer's brainstorm is expected at this fixed UTC instant. The widget must show it
            // converted to local time in the short "t" pattern.
            DateTime local = new DateTime(2030, 1, 2, 13, 5, 0, DateTimeKind.Utc).ToLocalTime();
            Assert.Equal(local.ToString("t"), widget.hourText.text);
            // The tool button stays hidden because the player is not the organiser.
            Assert.False(widget.tool.activeSelf);
        }
    }

    /// <summary>Runs with the machine's clock at UTC+1 (Paris in winter), then puts it back.</summary>
    sealed class Paris : IDisposable
    {
        /// <summary>
        /// This keeps the previous TZ value. On Dispose, setting it back to null removes the
        /// variable again.
        /// </summary>
        readonly string before = Environment.GetEnvironmentVariable("TZ");
        /// <summary>
        /// ClearCachedData makes TimeZoneInfo.Local read the new TZ. Without it, the cached zone
        /// would stay in effect.
        /// </summary>
        public Paris() { Environment.SetEnvironmentVariable("TZ", "Europe/Paris"); TimeZoneInfo.ClearCachedData(); }
        public void Dispose() { Environment.SetEnvironmentVariable("TZ", before); TimeZoneInfo.ClearCachedData(); }
    }

    [Fact]
    public void CreatedBrainstormIsSentInUtcAndShownToTheInvitedMember()
    {
        using var paris = new Paris();
        // A nonzero offset is required, or local and UTC times would match and the conversion
        // would go untested.
        Assert.NotEqual(TimeSpan.Zero, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
        using var run = InLobby(out Peer bea);
        using (bea)
        {
            Create(run, "Offsite");
            BrainstormInfo widget = Widgets().Single();
            Assert.True(widget.tool.activeSelf);
            // The widget keeps local time 14:35, while the peer's copy must carry UTC.
            Assert.Equal("14:35", DateTime.Parse(widget.properties.brainstormDate).ToString("HH:mm"));
            Assert.Equal(2, widget.properties.idBrainstormBackground);
            run.Until(() => bea.Got("create brainstorm") != null, "Bea's copy");
            JToken seen = bea.Got("create brainstorm");
            Assert.Equal("Offsite", (string)seen["name"]);
            Assert.Equal(1, (int)seen["idInvState"]);
            // The expected value is tomorrow at 14:35 local, converted to UTC. At UTC+1 that gives
            // 13:35.
            DateTime utc = DateTime.ParseExact(Tomorrow, "dd-MM-yyyy", null).AddHours(14).AddMinutes(35).ToUniversalTime();
            Assert.Equal(utc.ToString("yyyy-MM-dd HH:mm"), (string)seen["brainstormDate"]);
        }
    }

    [Fact]
    public void EditSendsOnlyTheChangedFieldsAndBothWidgetsChange()
    {
        using var run = InLobby(out Peer bea);
        using (bea)
        {
            Create(run, "Offsite");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)/Tool");
            run.Do("click Canvas/Brainstorms/Menu/Edit");
            // Edit preloads the panel: 2 participants, the theme, and the background title from
            // the earlier Next.
            run.Until(() => Object.FindFirstObjectByType<CreateBrainstormPanel>().participants.Count == 2, "the participants");
            Assert.Equal("Offsite", PlayerRun.Find<TMPro.TMP_InputField>("Canvas/CreatePanel/Theme").text);
            Assert.Equal("Quadrillé", PlayerRun.Text("Canvas/CreatePanel/BackgroundChooser/Title"));
            run.Do("click Canvas/CreatePanel/Validate");
            // After 10 frames with nothing changed, no "update brainstorm" may have been sent.
            run.Frames(10);
            Assert.Null(bea.Got("update brainstorm"));

            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)/Tool");
            run.Do("click Canvas/Brainstorms/Menu/Edit");
            run.Frames(10);
            run.Do("type Canvas/CreatePanel/Theme Retreat");
            run.Do("pick Canvas/CreatePanel/Hour 9");
            run.Do("click Canvas/CreatePanel/Validate");
            run.Until(() => bea.Got("update brainstorm") != null, "Bea's update");
            JObject sent = (JObject)bea.Got("update brainstorm");
            // Only the changed fields are sent, in this order, alongside participant and
            // idBrainstorm.
            Assert.Equal(new[] { "participant", "idBrainstorm", "name", "brainstormDate" }, sent.Properties().Select(p => p.Name));
            Assert.Equal("Retreat", Widgets().Single().brainstormName.text);

            Create(run, "Team retro", inviteBea: false);
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[0]/Tool");
            run.Do("click Canvas/Brainstorms/Menu/Edit");
            // The panel must reflect each brainstorm's own invitations. The peer is ticked on
            // Retreat, and Team retro, created without the peer, loads 1 participant with the
            // toggle off.
            run.Until(() => PlayerRun.Find<Toggle>("Canvas/CreatePanel/Members/Member(Clone)[0]/Invite").isOn, "Bea ticked on Retreat");
            run.Do("click Canvas/CreatePanel/Close");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[1]/Tool");
            run.Do("click Canvas/Brainstorms/Menu/Edit");
            run.Until(() => Object.FindFirstObjectByType<CreateBrainstormPanel>().participants.Count == 1, "Team retro's participants");
            Assert.False(PlayerRun.Find<Toggle>("Canvas/CreatePanel/Members/Member(Clone)[0]/Invite").isOn);

            run.Do("click Canvas/CreatePanel/Close");
            Create(run, "Beta");
            // Widget order is not fixed, so Beta is found by name.
            int beta = Array.FindIndex(Widgets(), w => w.properties.name == "Beta");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[" + beta + "]");
            run.Do("click Canvas/RightPanel/Details/CommentsButton");
            string id = Widgets()[beta].properties.idBrainstorm.ToString();
            // A comment the peer posts on a freshly created brainstorm must reach its open
            // comments tab.
            bea.Send("new brainstorm comment", bea.Api("/v1/entity/brainstorms/comments/create.php", ("idBrainstorm", id), ("comment", "Hello Beta")));
            run.Until(() => Player.Commands.Find("Canvas/RightPanel/Details/CommentsTab/List/Comment(Clone)") != null, "Bea's comment on Beta");
            Assert.Equal("Hello Beta", PlayerRun.Find<BrainstormCommentObject>("Canvas/RightPanel/Details/CommentsTab/List/Comment(Clone)").classicCommentText.text);
        }
    }

    [Fact]
    public void DeleteAfterConfirmationRemovesTheWidgetHereAndForTheOthers()
    {
        using var run = InLobby(out Peer bea, "Roadmap", "Design review");
        using (bea)
        {
            run.Until(() => Widgets().Length == 2, "the widgets");
            string id = Widgets()[1].properties.idBrainstorm.ToString();
            // The delete.php reply goes into the message as "participant".
            string participant = bea.Api("/v1/entity/brainstorms/delete.php", ("idBrainstorm", id));
            bea.Send("delete brainstorm", new JObject { ["idBrainstorm"] = id, ["participant"] = participant }.ToString());
            // The peer's deletion removes that widget while nothing is selected here.
            run.Until(() => Widgets().Length == 1, "Bea's deleted widget to go, nothing selected here");
            Create(run, "Offsite");
            // Offsite is at index 1. Deletion takes the tool menu and then confirmation, and the
            // peer must be told.
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[1]/Tool");
            run.Do("click Canvas/Brainstorms/Menu/Delete");
            run.Do("click Canvas/Confirm/Yes");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[0]");
            // Only Roadmap is expected to remain.
            run.Until(() => Widgets().Length == 1, "the widget to go");
            run.Until(() => bea.Got("delete brainstorm") != null, "Bea's delete");
            Assert.Equal("Roadmap", Widgets().Single().properties.name);
        }
    }

    [Fact]
    public void SelectingShowsDetailsAndParticipants()
    {
        using var run = InLobby(out Peer bea, "Roadmap");
        using (bea)
        {
            run.Until(() => Widgets().Length == 1, "the widget");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)");
            Assert.Equal("Roadmap", PlayerRun.Text("Canvas/RightPanel/Details/Name"));
            Assert.Equal("Bea Martin", PlayerRun.Text("Canvas/RightPanel/Details/Organiser"));
            // Participant rows load asynchronously. Row 1 is the player, labelled with " -
            // Participant".
            run.Until(() => Player.Commands.Find("Canvas/RightPanel/Details/Participants/List/Participant(Clone)[1]") != null, "the participants");
            Assert.Equal("Ada Roy - Participant", PlayerRun.Text("Canvas/RightPanel/Details/Participants/List/Participant(Clone)[1]/Name"));
        }
    }

    [Fact]
    public void AcceptShowsJoinAndDeclineRemovesTheWidget()
    {
        using var run = InLobby(out Peer bea, "Roadmap", "Budget");
        using (bea)
        {
            run.Until(() => Widgets().Length == 2, "the widgets");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[0]");
            // Join is absent until the invitation is accepted.
            Assert.Null(Player.Commands.Find("Canvas/RightPanel/Details/Invitation/Join"));
            run.Do("click Canvas/RightPanel/Details/Invitation/Answer/Accept");
            run.Until(() => Player.Commands.Find("Canvas/RightPanel/Details/Invitation/Join") != null, "the join button");
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)[1]");
            // Declining asks for confirmation and then removes the widget.
            run.Do("click Canvas/RightPanel/Details/Invitation/Answer/Decline");
            run.Do("click Canvas/Confirm/Yes");
            run.Until(() => Widgets().Length == 1, "the declined widget to go");
            Assert.Equal("Roadmap", Widgets()[0].properties.name);
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)");
            // Reselecting the accepted brainstorm shows Join and no longer the Answer buttons.
            Assert.NotNull(Player.Commands.Find("Canvas/RightPanel/Details/Invitation/Join"));
            Assert.Null(Player.Commands.Find("Canvas/RightPanel/Details/Invitation/Answer"));
        }
    }

    [Fact]
    public void ChosenPhotoIsSentAndShownOnTheWidget()
    {
        using var run = InLobby(out Peer bea);
        using (bea)
        {
            run.Do("click Canvas/Create");
            run.Do("click Canvas/CreatePanel/ChoosePhoto");
            run.Until(() => Player.Commands.Find("Canvas/CreatePanel/Picker/Content/photo-hill") != null, "the photos");
            run.Do("click Canvas/CreatePanel/Picker/Content/photo-hill");
            // Picking a photo shows a preview before validation.
            Assert.NotNull(Player.Commands.Find("Canvas/CreatePanel/Preview"));
            run.Do("type Canvas/CreatePanel/Theme Offsite");
            run.Do("type Canvas/CreatePanel/Date " + Tomorrow);
            run.Do("click Canvas/CreatePanel/Validate");
            // The widget's texture loads asynchronously, so the wait covers both the widget and
            // its image.
            run.Until(() => Widgets().Length == 1 && Widgets()[0].brainstormImage.texture, "the widget's photo");
            Assert.Equal("photo-hill", Widgets()[0].properties.imageID);

            run.Do("click Canvas/Create");
            // A new panel starts without the previous preview, and the second brainstorm must not
            // reuse the photo.
            Assert.Null(Player.Commands.Find("Canvas/CreatePanel/Preview"));
            run.Do("type Canvas/CreatePanel/Theme Retreat");
            run.Do("type Canvas/CreatePanel/Date " + Tomorrow);
            run.Do("click Canvas/CreatePanel/Validate");
            run.Until(() => Widgets().Length == 2, "the second widget");
            Assert.NotEqual("photo-hill", Widgets()[1].properties.imageID);
        }
    }

    [Fact]
    public void JoinOpensTheBoardForThatRoom()
    {
        using var run = InLobby(out Peer bea, "Roadmap");
        using (bea)
        {
            run.Until(() => Widgets().Length == 1, "the widget");
            string code = Widgets()[0].properties.code;
            run.Do("click Canvas/Brainstorms/Brainstorm(Clone)");
            run.Do("click Canvas/RightPanel/Details/Invitation/Answer/Accept");
            run.Until(() => Player.Commands.Find("Canvas/RightPanel/Details/Invitation/Join") != null, "the join button");
            run.Do("click Canvas/RightPanel/Details/Invitation/Join");
            // Join loads the Brainstorm-View scene, and its GameManager's room must carry the
            // widget's code.
            run.UntilScene("Brainstorm-View");
            Assert.Equal(code, UnityEngine.Object.FindFirstObjectByType<GameManager>().room.code);
        }
    }
}
