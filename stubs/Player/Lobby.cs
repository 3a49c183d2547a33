// Stand-in for the engine's player: the brainstorm lobby scene (the widget grid, the create/edit
// panel with its photo picker, the right panel with details, participants, comments and
// invitation buttons, the options menu and the confirmation panel).
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static readonly string[] hours = Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToArray();
        static readonly string[] minutes = Enumerable.Range(0, 12).Select(m => (m * 5).ToString("00")).ToArray();

        static void Lobby()
        {
            Transform canvas = Canvas();
            var client = Ui.Go("Client").AddComponent<WS_Lobby>();
            var lobby = Ui.Add<LobbyManager>("Lobby", canvas);
            client.lobbyManager = lobby;
            lobby.wsClient = client;
            lobby.brainstormRoles = Enumerable.Range(1, 3).Select(Role).ToList();
            // The scene file holds the selected brainstorm's properties as an object before any selection.
            lobby.actualBrainstormProperties = new BrainstormProperties();

            var grid = Ui.Add<ScrollRectEx>("Brainstorms", canvas);
            grid.content = (RectTransform)grid.transform;
            lobby.brainstormGrid = grid.gameObject;
            Ui.Wire(lobby, "searchBrainstorm", grid.gameObject.AddComponent<SearchBrainstorm>());
            lobby.widgetSelectFeedBack = grid.gameObject.AddComponent<WidgetSelectFeedBack>();
            // On a portrait screen nothing puts the frame into a widget: it stays out of the grid,
            // which holds only widgets.
            bool portrait = Screen.width < Screen.height;
            lobby.widgetSelectFeedBack.frame = Ui.Go("SelectFrame", portrait ? canvas : grid.transform, false);

            var comments = Ui.Add<BrainstormCommentsManager>("Comments", canvas);
            comments.ws = client;
            comments.brainstormGrid = grid.gameObject;
            client.brainstormCommentsManager = comments;
            lobby.brainstormCommentsManager = comments;

            CreateBrainstormPanel panel = CreatePanel(canvas, lobby);
            lobby.brainstormPrefab = Widget();
            RightPanel(canvas, lobby, comments);
            if (portrait) MobileWidget(lobby.brainstormPrefab, lobby, comments);

            var confirm = Ui.Add<DeleteManager>("Confirm", canvas);
            confirm.panel = confirm.gameObject;
            Ui.Text("Question", confirm.transform, "Are you sure?");
            Ui.Button("Yes", confirm.transform, "Yes", confirm.Confirm);
            Ui.Button("No", confirm.transform, "No", confirm.Cancel);
            confirm.gameObject.SetActive(false);
            lobby.brainstormInvitationManager.deleteManager = confirm;

            var options = Ui.Add<BrainstormOptionsManager>("Options", canvas);
            lobby.brainstormOptionsManager = options;
            options.brainstormOptions = Ui.Go("Menu", options.transform, false);
            options.createBrainstormPanel = panel;
            options.deleteManager = confirm;
            options.lobbyManager = lobby;
            Ui.Button("Edit", options.brainstormOptions.transform, "Edit", options.EditBrainstorm);
            Ui.Button("Delete", options.brainstormOptions.transform, "Delete", options.AskDeleteBrainstorm);

            Button create = Ui.Button("Create", canvas, "New brainstorm", panel.ResetPanel);
            create.onClick.AddPersistentListener(() => panel.SetModeCreation(true));
            create.onClick.AddPersistentListener(panel.ShowPanel);
            Ui.Button("Back", canvas, "Back to the dashboard", lobby.LeaveLobby);
        }

        static CreateBrainstormPanel CreatePanel(Transform canvas, LobbyManager lobby)
        {
            var panel = Ui.Add<CreateBrainstormPanel>("CreatePanel", canvas, false);
            Transform t = panel.transform;
            Ui.Wire(lobby, "createBrainstormPanel", panel);
            Ui.Wire(panel, "lobbyManager", lobby);
            var background = Ui.Add<FlexibleAnimationController>("Frame", t);
            ((RectTransform)background.transform).sizeDelta = new Vector2(400, 600);
            Ui.Wire(panel, "fondPanel", background);
            Ui.Wire(panel, "fondPanelRectTransform", background.transform);
            Ui.Wire(panel, "closeImage", Ui.Button("Close", t, "X", panel.ClosePanel).targetGraphic);
            panel.brainstormTheme = Ui.Input("Theme", t, "Theme");
            panel.brainstormDate = Ui.Input("Date", t, "dd-MM-yyyy");
            panel.brainstormHour = Ui.Dropdown("Hour", t, hours);
            panel.brainstormMinute = Ui.Dropdown("Minute", t, minutes);

            panel.chooseBrainstormBkgd = Ui.Add<ChooseBrainstormBkgd>("BackgroundChooser", t);
            ChooseBrainstormBkgd chooser = panel.chooseBrainstormBkgd;
            chooser.backgrounds = new System.Collections.Generic.List<string> { "Blanc", "Quadrillé", "Pointillé" };
            chooser.bkgdTitle = Ui.Text("Title", chooser.transform, "Blanc");
            Ui.Button("Previous", chooser.transform, "<", () => chooser.ChangeBackground(-1));
            Ui.Button("Next", chooser.transform, ">", () => chooser.ChangeBackground(1));

            panel.memberSelectorManager = Ui.Add<MemberSelectorManager>("Members", t);
            GameObject member = Ui.Template("Member");
            var selector = member.AddComponent<MemberSelector>();
            selector.toggle = Ui.Toggle("Invite", member.transform, "");
            selector.dropdown = Ui.Dropdown("Role", member.transform, new[] { "Participant", "Animateur" });
            panel.memberSelectorManager.prefabMember = member;

            var gallery = Ui.Add<GalleryExampleScript>("Photos", t);
            Ui.Wire(lobby, "galleryExampleScript", gallery);
            Ui.Wire(panel, "galleryExampleScript", gallery);
            panel.brainstormImage = Ui.Add<RawImage>("Image", t);
            Ui.Button("ChoosePhoto", t, "Choose a photo", panel.OpenUnsplash);
            GameObject container = Ui.Go("Picker", t, false);
            Ui.Wire(panel, "container", container);
            GameObject content = Ui.Go("Content", container.transform);
            Ui.Go("LoadingIndicator", content.transform);
            Ui.Wire(panel, "viewportContent", content);
            gallery.viewportContent = content.transform;
            GameObject photo = Ui.Template("Photo");
            photo.AddComponent<RawImage>();
            photo.AddComponent<Button>();
            gallery.photoPrefab = photo;
            GameObject preview = Ui.Go("Preview", t, false);
            Ui.Wire(panel, "preview", preview);
            gallery.preview = preview;
            gallery.previewImage = preview.AddComponent<RawImage>();

            Ui.Button("Validate", t, "Validate", panel.ValidateInfo).onClick.AddPersistentListener(panel.ClosePanel);
            return panel;
        }

        /// <summary>The widget template: one brainstorm of the grid.</summary>
        static GameObject Widget()
        {
            GameObject widget = Ui.Template("Brainstorm");
            var info = widget.AddComponent<BrainstormInfo>();
            widget.AddComponent<Button>();
            info.brainstormImage = Ui.Add<RawImage>("Photo", widget.transform);
            info.brainstormImage.gameObject.AddComponent<AspectRatioFitter>();
            info.brainstormName = Ui.Text("Name", widget.transform);
            info.dateText = Ui.Text("Date", widget.transform);
            info.hourText = Ui.Text("Hour", widget.transform);
            info.organisatorName = Ui.Text("Organiser", widget.transform);
            info.wait = Ui.Go("Waiting", widget.transform);
            info.paused = Ui.Go("Paused", widget.transform, false);
            info.started = Ui.Go("Started", widget.transform, false);
            info.cancel = Ui.Go("Cancelled", widget.transform, false);
            info.tool = Ui.Button("Tool", widget.transform, "...", info.ShowOptions).gameObject;
            info.pin = Ui.Go("Pin", info.tool.transform).transform;
            return widget;
        }

        /// <summary>On a portrait screen each widget carries its participants, comments and invitation buttons.</summary>
        static void MobileWidget(GameObject widget, LobbyManager lobby, BrainstormCommentsManager comments)
        {
            var info = widget.GetComponent<BrainstormInfo>();
            Button select = widget.GetComponent<Button>();
            select.onClick.AddPersistentListener(() => lobby.UpdateManagerOnLobbyMobile(info));
            select.onClick.AddPersistentListener(() => comments.ClickOnBrainstorm(info.properties.code, info.gameObject));
            // A press on one of the widget's parts hands that widget's parts to the managers first,
            // so it acts on the widget's own brainstorm.
            Button Part(string name, Transform parent, string label, UnityEngine.Events.UnityAction action)
            {
                Button part = Ui.Button(name, parent, label, () => lobby.UpdateManagerOnLobbyMobile(info));
                part.onClick.AddPersistentListener(action);
                return part;
            }
            info.ongletParticipant = Part("ParticipantsButton", widget.transform, "Participants", lobby.GetParticipant);
            info.participantParent = Ui.Go("Participants", widget.transform).transform;
            info.ongletCommentBtn = Part("CommentsButton", widget.transform, "Comments", lobby.GetComment);
            var list = Ui.Add<ScrollRectEx>("Comments", widget.transform);
            list.content = (RectTransform)list.transform;
            info.commentParent = list.transform;
            info.commentAction = CommentMenu(widget.transform, comments);
            info.commentInputField = Ui.Input("Input", widget.transform, "Write a comment");
            info.commentInputField.gameObject.AddComponent<InputFieldPreviewTextColor>();
            info.sendCommentBtn = Part("Send", widget.transform, "Send", comments.CommentInteraction);
            info.btnsObject = Ui.Go("Answer", widget.transform);
            Part("Accept", info.btnsObject.transform, "Accept", info.AcceptInvMobile);
            Part("Decline", info.btnsObject.transform, "Decline", info.RefuseInvMobile);
            info.btnJoin = Part("Join", widget.transform, "Join", lobby.JoinBrainstorm).gameObject;
            info.joinBrainstormMobile = info.btnJoin.GetComponent<Button>();
        }

        static void RightPanel(Transform canvas, LobbyManager lobby, BrainstormCommentsManager comments)
        {
            GameObject right = Ui.Go("RightPanel", canvas, false);
            lobby.rightPanel = right;
            lobby.rightPanelManager = right.AddComponent<RightPanelManager>();
            lobby.rightPanelManager.panel = right;
            Ui.Button("Close", right.transform, "X", () => right.SetActive(false));
            Transform details = Ui.Go("Details", right.transform, false).transform;
            Ui.Wire(lobby, "brainstormName", Ui.Text("Name", details));
            Ui.Wire(lobby, "creationDate", Ui.Text("Date", details));
            Ui.Wire(lobby, "creationHour", Ui.Text("Hour", details));
            Ui.Wire(lobby, "organisatorName", Ui.Text("Organiser", details));
            Ui.Wire(lobby, "wait", Ui.Go("Waiting", details));
            Ui.Wire(lobby, "paused", Ui.Go("Paused", details, false));
            Ui.Wire(lobby, "started", Ui.Go("Started", details, false));
            Ui.Wire(lobby, "cancel", Ui.Go("Cancelled", details, false));

            GameObject participantsTab = Ui.Go("Participants", details);
            GameObject commentsTab = Ui.Go("CommentsTab", details, false);
            Ui.Wire(lobby, "participantsTab", participantsTab);
            Ui.Wire(lobby, "commentsTab", commentsTab);
            Button showParticipants = Ui.Button("ParticipantsButton", details, "Participants", () => participantsTab.SetActive(true));
            showParticipants.onClick.AddPersistentListener(() => commentsTab.SetActive(false));
            showParticipants.onClick.AddPersistentListener(lobby.GetParticipant);
            Button showComments = Ui.Button("CommentsButton", details, "Comments", () => commentsTab.SetActive(true));
            showComments.onClick.AddPersistentListener(() => participantsTab.SetActive(false));
            showComments.onClick.AddPersistentListener(lobby.GetComment);

            var participants = participantsTab.AddComponent<BrainstormParticipantsManager>();
            lobby.brainstormParticipantsManager = participants;
            participants.participantsParent = Ui.Go("List", participantsTab.transform).transform;
            GameObject row = Ui.Template("Participant");
            Ui.Text("Name", row.transform);
            participants.participantPrefab = row;

            var list = Ui.Add<ScrollRectEx>("List", commentsTab.transform);
            list.content = (RectTransform)list.transform;
            comments.commentParent = list.gameObject;
            comments.scrollRect = list;
            comments.commentsInputField = Ui.Input("Input", commentsTab.transform, "Write a comment");
            Ui.Wire(lobby, "commentInputField", comments.commentsInputField);
            Ui.Button("Send", commentsTab.transform, "Send", comments.CommentInteraction);
            CommentParts(commentsTab.transform, comments);

            var invitation = Ui.Add<InvitationManager>("Invitation", details);
            lobby.brainstormInvitationManager = invitation;
            invitation.lobbyManager = lobby;
            invitation.btnsObject = Ui.Go("Answer", invitation.transform);
            Ui.Button("Accept", invitation.btnsObject.transform, "Accept", invitation.AcceptInvitation);
            Ui.Button("Decline", invitation.btnsObject.transform, "Decline", invitation.AskDeclineInvitation);
            Button join = Ui.Button("Join", invitation.transform, "Join", lobby.JoinBrainstorm);
            invitation.btnJoin = join.gameObject;
            Ui.Wire(lobby, "joinBrainstorm", join);
        }

        /// <summary>The comment template, the comment menu and the reaction sprites (blank placeholders).</summary>
        static void CommentParts(Transform parent, BrainstormCommentsManager comments)
        {
            comments.commentReactionSprites = new[] { "like", "love", "laugh", "idea" }.Select(name =>
            {
                Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                sprite.name = name;
                return sprite;
            }).ToList();

            GameObject comment = Ui.Template("Comment");
            var data = comment.AddComponent<BrainstormCommentObject>();
            var trigger = comment.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            trigger.triggers.Add(new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter });
            comment.AddComponent<HoverPassTrough>();
            data.classicComment = Ui.Go("Classic", comment.transform);
            data.classicName = Ui.Text("Name", data.classicComment.transform);
            data.classicCommentText = Ui.Text("Text", data.classicComment.transform);
            data.answerComment = Ui.Go("Answer", comment.transform, false);
            data.textToAnswer = Ui.Text("Quote", data.answerComment.transform);
            data.answerName = Ui.Text("Name", data.answerComment.transform);
            data.answerCommentText = Ui.Text("Text", data.answerComment.transform);
            comment.AddComponent<tools.TMPSizeFitter>().text = data.classicCommentText;
            data.menuAnchor = (RectTransform)Ui.Go("MenuAnchor", comment.transform).transform;
            data.commentReaction = Ui.Add<BrainstormCommentReaction>("Reactions", comment.transform);
            data.reactionParent = data.commentReaction.gameObject;
            Ui.Wire(data.commentReaction, "commentObject", data);
            GameObject reaction = Ui.Template("Reaction");
            reaction.AddComponent<Button>();
            var reactionData = reaction.AddComponent<CommentReactionUIObject>();
            reactionData.reactionImage = Ui.Add<Image>("Emoji", reaction.transform);
            Ui.Text("Count", reaction.transform);
            data.commentReaction.reactionPrefab = reaction;
            comments.commentPrefab = comment;
            comments.commentAction = CommentMenu(parent, comments);
        }

        /// <summary>The comment menu: reactions, edit, reply, copy and delete (the right panel's, and each portrait widget's).</summary>
        static SetCommentMenu CommentMenu(Transform parent, BrainstormCommentsManager comments)
        {
            var menu = Ui.Add<SetCommentMenu>("CommentMenu", parent);
            menu.commentManager = comments;
            Ui.Button("React", menu.transform, "React", menu.ChangeReactionPanelState);
            menu.reactPanel = Ui.Go("Emojis", menu.transform, false);
            foreach (Sprite sprite in comments.commentReactionSprites)
            {
                Button emoji = Ui.Button(sprite.name, menu.reactPanel.transform, null);
                ((Image)emoji.targetGraphic).sprite = sprite;
                emoji.onClick.AddPersistentListener(() => menu.CommentMenuReactionInteraction(emoji.gameObject));
            }
            menu.modifyBtn = Ui.Button("Modify", menu.transform, "Edit", menu.CommentMenuModificationInteraction).gameObject;
            menu.answerBtn = Ui.Button("Reply", menu.transform, "Reply", menu.CommentMenuAnswerInteraction).gameObject;
            Transform more = Ui.Go("More", menu.transform).transform;
            menu.modifyOption = Ui.Button("Modify", more, "Edit", menu.CommentMenuModificationInteraction).gameObject;
            menu.answerOption = Ui.Button("Reply", more, "Reply", menu.CommentMenuAnswerInteraction).gameObject;
            menu.copyOption = Ui.Button("Copy", more, "Copy").gameObject;
            menu.copyOption.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            menu.deleteOption = Ui.Button("Delete", more, "Delete", comments.TryDeleteCommentOnBdd).gameObject;
            return menu;
        }

        /// <summary>The board actions allowed to a role: 1 organiser, 2 animator, 3 participant.</summary>
        static BrainstormActions Role(int role)
        {
            var actions = ScriptableObject.CreateInstance<BrainstormActions>();
            actions.name = "Role " + role;
            actions.vote = actions.createSection = actions.selections = role < 3;
            actions.modification = actions.delete = actions.move = actions.sectionInteraction = true;
            return actions;
        }
    }
}
