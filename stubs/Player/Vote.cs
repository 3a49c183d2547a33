// Stand-in for the engine's player: the board's vote parts (the vote tool, subject selection, the
// model picker with its type and timer dropdowns and title, the join notice, the waiting room, the
// vote panel and its buttons).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static readonly Color chosen = new Color(0.3f, 0.75f, 0.4f);

        static FlexibleAnimationController Animated(string name, Transform parent) => Ui.Add<FlexibleAnimationController>(name, parent);

        static void VoteParts(Transform canvas, WS_ViewBrainstorm client, CameraController cameraController, SubjectSelector selector)
        {
            var vote = Ui.Go("Vote").AddComponent<VoteManager>();
            client.voteManager = vote;
            vote.wsClient = client;
            vote.cameraController = cameraController;
            vote.voteManagerData = vote.gameObject.AddComponent<VoteManager_Data>();
            vote.animationControllerBackground = Animated("VoteBackground", canvas);
            vote.subjectSelector = selector;
            selector.voteManagerData = vote.voteManagerData;

            ButtonsVoteManager buttons = Buttons(canvas);

            var phase = vote.gameObject.AddComponent<VotePhase>();
            vote.votePhase = phase;
            phase.voteManager = vote;
            phase.buttonManager = buttons;

            var tool = Ui.Add<VoteTool>("VoteTool", canvas);
            vote.voteTool = tool;
            tool.voteManager = vote;
            tool.cameraController = cameraController;
            tool.animationController = tool.gameObject.AddComponent<FlexibleAnimationController>();
            tool.openVoteToolBtn = Ui.Button("Open", tool.transform, "Vote", tool.ToggleVisibleVoteTool);
            phase.openVoteToolBtn = tool.openVoteToolBtn;
            tool.menuDesactiveButton = Ui.Go("Menu", tool.transform, false);
            tool.startCancelBtn = Ui.Button("StartCancel", tool.transform, "Start Vote", tool.OnClick);
            tool.titleVote = Ui.Text("Title", tool.transform);

            selector.validateBtn = Ui.Button("Validate", selector.selectSubjectBorder.transform, "Vote on these", selector.SetSubjectsFromSelection);
            selector.validateBtn.onClick.AddPersistentListener(() => selector.ToggleSelectSubject(false));
            selector.validateBtn.onClick.AddPersistentListener(phase.ShowModelPicker);
            selector.selectSubjectBorder.transform.SetParent(canvas, false);

            var picker = Ui.Add<ModelPicker>("ModelPicker", canvas);
            vote.modelPicker = picker;
            phase.modelSelectionObj = picker.gameObject;
            picker.voteManager = vote;
            picker.subjectSelector = selector;
            picker.animationController = picker.gameObject.AddComponent<FlexibleAnimationController>();
            picker.greenColor = chosen;
            picker.modelImg = Ui.Add<Image>("Model", picker.transform).gameObject;
            foreach (VoteModelType type in new[] { VoteModelType.KANO, VoteModelType.SWOT, VoteModelType.POID_TOP, VoteModelType.YN })
            {
                var model = Ui.Add<Model>(type.ToString(), picker.transform);
                model.modelType = type;
                model.modelPicker = picker;
                model.modelImage = Sprites(type.ToString())[0];
                model.button = model.gameObject.AddComponent<Image>();
                model.text = Ui.Text("Label", model.transform, type.ToString());
                model.lightDarkObject = StateColours(model.gameObject, LightDarkObject.Type.Image);
                model.textLightDark = StateColours(model.text.gameObject, LightDarkObject.Type.Text);
                picker.models.Add(model.gameObject);
            }
            picker.TypeDd = Ui.Dropdown("Type", picker.transform, new[] { "One by one", "All at once" });
            picker.TimerDd = Ui.Dropdown("Timer", picker.transform, new[] { "30 s", "60 s", "120 s" });
            picker.titleInput = Ui.Input("Title", picker.transform, "Title");
            picker.validateButton = Ui.Button("Validate", picker.transform, "Validate", picker.ValidModel);
            picker.validateButton.interactable = false;
            Themed(picker.validateButton.gameObject, LightDarkObject.Type.Image, Color.white, Color.gray);
            Themed(picker.validateButton.GetComponentInChildren<TextMeshProUGUI>().gameObject, LightDarkObject.Type.Text, Color.black, Color.white);
            picker.cancelButton = Ui.Button("Cancel", picker.transform, "Cancel", picker.CancelModel);

            var notice = Ui.Add<NotificationVote>("JoinNotice", canvas, false);
            notice.voteManager = vote;
            phase.notifJoinObj = notice.gameObject;
            Ui.Button("Join", notice.transform, "Join the vote", notice.JoiningVote);

            var room = Ui.Add<WaitingRoom>("WaitingRoom", canvas);
            vote.waitingRoom = room;
            phase.waitRoomObj = room.gameObject;
            room.voteManagerData = vote.voteManagerData;
            room.panel = Ui.Go("Users", room.transform).transform;
            room.animationControllerShow = Animated("Show", room.transform);
            room.animationControllerHide = Animated("Hide", room.transform);
            GameObject user = Ui.Template("User");
            var prop = user.AddComponent<UserWaitingProp>();
            prop.imgUser = user.AddComponent<Image>();
            prop.txtUserName = Ui.Text("Name", user.transform);
            room.prefabUserRoom = user;
            room.btnStart = Ui.Button("Start", room.transform, "Start", () => phase.ChangeVoteState("voting")).gameObject;
            room.btnCancel = Ui.Button("Cancel", room.transform, "Cancel", phase.CancelVote).gameObject;
            room.btnLeave = Ui.Button("Leave", room.transform, "Leave", phase.LeaveVote).gameObject;

            Ui.Button("Remake", buttons.animationControllerResult.transform, "Vote again", () => phase.ChangeVoteState("remake"));
            Ui.Button("Next", buttons.animationControllerResult.transform, "Next subject", () => phase.ChangeVoteState("next"));
            Ui.Button("End", buttons.animationControllerResult.transform, "End", () => phase.ChangeVoteState("end"));

            VotePanel panel = Panel(canvas, vote, buttons);
            vote.votePanel = panel;
            phase.votePanelObj = panel.gameObject;
            client.commentManager = panel.commentManager;
            buttons.validateVoteBtn.onClick.AddPersistentListener(panel.TryValidVote);
            buttons.askCommentBtn.onClick.AddPersistentListener(panel.AskComment);

            var viewers = Ui.Add<VoteViewerCollector>("VoteViewers", canvas);
            vote.voteViewerCollector = viewers;
            viewers.voteManager = vote;
            viewers.wsClient = client;
            viewers.parentVoteViewer = viewers.transform;
            viewers.prefabVoteViewerManager = ViewerTemplate(vote);
            Ui.Button("Close", panel.transform, "Close the vote", panel.CloseVote);
        }

        static ButtonsVoteManager Buttons(Transform parent)
        {
            var buttons = Ui.Add<ButtonsVoteManager>("VoteButtons", parent);
            buttons.animationControllerVoting = Animated("Voting", buttons.transform);
            buttons.animationControllerSendComment = Animated("SendComment", buttons.transform);
            buttons.animationControllerAskComment = Animated("AskComment", buttons.transform);
            buttons.animationControllerShowComment = Animated("ShowComment", buttons.transform);
            buttons.animationControllerResult = Animated("Result", buttons.transform);
            buttons.animationControllerEnd = Animated("End", buttons.transform);
            buttons.validateVoteBtn = Ui.Button("ValidateVote", buttons.animationControllerVoting.transform, "Vote");
            buttons.addCommentBtn = Ui.Button("AddComment", buttons.animationControllerVoting.transform, "Comment");
            buttons.validateCommentBtn = Ui.Button("ValidateComment", buttons.animationControllerSendComment.transform, "Send");
            buttons.askCommentBtn = Ui.Button("AskComment", buttons.animationControllerAskComment.transform, "Ask a comment");
            buttons.showCommentBtn = Ui.Button("ShowComment", buttons.animationControllerShowComment.transform, "Show the comment");
            return buttons;
        }

        /// <summary>A vote panel with its four models, user bubbles and comment parts (the board's, and each result panel's).</summary>
        static VotePanel Panel(Transform parent, VoteManager vote, ButtonsVoteManager buttons)
        {
            var panel = Ui.Add<VotePanel>("VotePanel", parent);
            panel.voteManager = vote;
            panel.buttonManager = buttons;
            panel.animationController = panel.gameObject.AddComponent<FlexibleAnimationController>();
            panel.subjectNameTxt = Ui.Text("Subject", panel.transform);
            panel.timerTxt = Ui.Text("Timer", panel.transform).gameObject;
            panel.stillVotingTxt = Ui.Text("StillVoting", panel.transform).gameObject;
            TMP_Dropdown subjects = Ui.Dropdown("Subjects", panel.transform, new string[0]);
            panel.dropdownSubjectObj = subjects.gameObject;
            subjects.onValueChanged.AddPersistentListener(_ => panel.ChangeResult());
            panel.categorieParent = Ui.Go("Models", panel.transform).transform;
            panel.userScroll = Ui.Go("UserScroll", panel.transform);
            panel.userBubbleManager = Ui.Add<UserBubbleManager>("Bubbles", panel.userScroll.transform);
            GameObject bubble = Ui.Template("UserBubble");
            var userBubble = bubble.AddComponent<UserBubble>();
            userBubble.imgUser = bubble.AddComponent<Image>();
            userBubble.highlightImg = Ui.Add<Image>("Highlight", bubble.transform);
            userBubble.highlightImg.enabled = false;
            userBubble.iconComment = Ui.Go("CommentIcon", bubble.transform, false);
            panel.userBubbleManager.prefabUserBubble = bubble;
            var touch = Ui.Add<TouchDetector>("TouchDetector", panel.transform, false);
            touch.votePanel = panel;
            touch.userBubbleManager = panel.userBubbleManager;
            panel.touchDetector = touch.gameObject;

            var comment = Ui.Add<CommentManager>("Comment", panel.transform);
            panel.commentManager = comment;
            comment.votePanel = panel;
            comment.buttonManager = buttons;
            comment.commentInputField = Ui.Input("Input", comment.transform, "Your comment");
            comment.userComment = Ui.Go("UserComment", comment.transform, false);
            comment.askCommentPanel = Ui.Go("AskPanel", comment.transform, false);
            comment.askCommentSubjectTxt = Ui.Text("Subject", comment.askCommentPanel.transform);
            comment.askCommentInputField = Ui.Input("Input", comment.askCommentPanel.transform, "Your comment");

            buttons.addCommentBtn.onClick.AddPersistentListener(comment.ShowCommentInput);
            buttons.validateCommentBtn.onClick.AddPersistentListener(comment.ValidateComment);
            comment.commentInputField.onValueChanged.AddPersistentListener(_ => comment.OnCommentInputFieldChange());
            buttons.showCommentBtn.onClick.AddPersistentListener(comment.ShowUserComment);
            Ui.Text("Text", comment.userComment.transform);
            Ui.Button("Send", comment.askCommentPanel.transform, "Send", comment.ValidateAskComment);

            panel.categories.Add(new Categorie { name = "YN", prefab = YesNo() });
            panel.categories.Add(new Categorie { name = "KANO", prefab = Kano() });
            panel.categories.Add(new Categorie { name = "POID_TOP", prefab = Choices<VoteOneChoice>("POID_TOP", "Poids", "Top") });
            panel.categories.Add(new Categorie { name = "SWOT", prefab = Choices<VoteMultipleChoice>("SWOT", "Strengths", "Weaknesses", "Opportunities", "Threats") });
            return panel;
        }

        /// <summary>The result panel left on the board: its icons, one per vote, open that vote's results.</summary>
        static GameObject ViewerTemplate(VoteManager vote)
        {
            GameObject manager = Ui.Template("VoteViewerManager");
            var viewerManager = manager.AddComponent<VoteViewerManager>();
            viewerManager.textTitle = Ui.Text("Title", manager.transform);
            viewerManager.iconParent = Ui.Go("Icons", manager.transform).transform;
            Ui.Add<VoteViewerNewVote>("NewVote", viewerManager.iconParent);
            viewerManager.voteViewerParent = Ui.Go("Viewers", manager.transform).transform;
            viewerManager.deleteVoteViewer = Ui.Button("Delete", manager.transform, "Remove", viewerManager.RemoveVoteViewer);
            viewerManager.voteViewerMovement = Ui.Add<VoteViewerMovement>("Handle", manager.transform);
            viewerManager.voteViewerMovement.voteViewerManager = viewerManager;
            viewerManager.margin = 0.8f;
            GameObject icon = Ui.Template("Icon");
            var iconViewer = icon.AddComponent<IconVoteViewer>();
            iconViewer.voteIcon = icon.AddComponent<Image>();
            iconViewer.listIcon = Sprites("swot", "kano", "yn");
            viewerManager.prefabIconVoteViewer = icon;
            GameObject viewer = Ui.Template("VoteViewer");
            viewer.AddComponent<FlexibleAnimationController>();
            var voteViewer = viewer.AddComponent<VoteViewer>();
            // A result panel reads its own data, the viewer's, and has no live vote phase.
            var own = viewer.AddComponent<VoteManager>();
            own.voteManagerData = voteViewer;
            own.wsClient = vote.wsClient;
            voteViewer.votePanel = Panel(viewer.transform, own, Buttons(viewer.transform));
            viewerManager.prefabVoteViewer = viewer;
            return manager;
        }

        /// <summary>The KANO board: a click places the token; results show every token and their average.</summary>
        static GameObject Kano()
        {
            GameObject model = Ui.Template("KANO");
            var board = model.AddComponent<VotePosition>();
            board.image = model.AddComponent<Image>();
            board.rectTransform = (RectTransform)model.transform;
            board.rectTransform.sizeDelta = new Vector2(500, 500);
            board.sprites = Sprites("token", "highlighted").ToArray();
            GameObject token = Ui.Template("VoteToken");
            token.AddComponent<Image>();
            var voteToken = token.AddComponent<VoteToken>();
            voteToken.text = Ui.Text("Count", token.transform);
            // Both curves have no keys, and a keyless AnimationCurve evaluates to 0 at every time,
            // so any appear or disappear animation that reads them gets 0 throughout.
            voteToken.curveAppear = new AnimationCurve();
            voteToken.curveDisappear = new AnimationCurve();
            board.prefabVoteToken = token;
            GameObject average = Ui.Template("VoteResult");
            average.AddComponent<Image>();
            board.prefabVoteResult = average;
            GameObject bubble = Ui.Template("UsernameBubble");
            Ui.Text("Name", bubble.transform);
            board.prefabUsernameBubble = bubble;
            return model;
        }

        /// <summary>A model whose choices are buttons that count their votes.</summary>
        static GameObject Choices<T>(string name, params string[] labels) where T : VoteOneChoice
        {
            GameObject model = Ui.Template(name);
            var choices = model.AddComponent<T>();
            choices.choices = new System.Collections.Generic.List<GameObject>();
            foreach (string label in labels)
            {
                var choice = Ui.Add<VoteChoice>(label, model.transform);
                choice.gameObject.AddComponent<Image>();
                Ui.Text("Label", choice.transform, label);
                choice.nbVoteTxt = Ui.Text("Count", choice.transform, "0");
                choice.rt = (RectTransform)choice.transform;
                choice.rtParent = (RectTransform)model.transform;
                choice.animationController = choice.gameObject.AddComponent<FlexibleAnimationController>();
                choices.choices.Add(choice.gameObject);
            }
            GameObject bubble = Ui.Template("UsernameBubble");
            Ui.Text("Name", bubble.transform);
            choices.prefabUsernameBubble = bubble;
            return model;
        }

        /// <summary>The yes/no model: a box a subject with its two answers, and the counts.</summary>
        static GameObject YesNo()
        {
            GameObject model = Ui.Template("YN");
            var yn = model.AddComponent<VoteBool>();
            yn.parentSpawn = Ui.Go("Subjects", model.transform).transform;
            yn.resultPanel = Ui.Go("Result", model.transform, false);
            yn.yesTxt = Ui.Text("Yes", yn.resultPanel.transform);
            yn.noTxt = Ui.Text("No", yn.resultPanel.transform);
            GameObject name = Ui.Template("UsernameBubble");
            Ui.Text("Name", name.transform);
            yn.prefabUsernameBubble = name;
            GameObject box = Ui.Template("SubjectBox");
            var behavior = box.AddComponent<BoolVoteBehavior>();
            behavior.subjectText = Ui.Text("Subject", box.transform);
            Ui.Button("Yes", box.transform, "Yes", behavior.AnswerYes);
            Ui.Button("No", box.transform, "No", behavior.AnswerNo);
            yn.prefabSubjectBox = box;
            return model;
        }

        /// <summary>A themed object with a second pair of colours for its chosen state.</summary>
        static LightDarkObjectState StateColours(GameObject target, LightDarkObject.Type type)
        {
            var themed = target.AddComponent<LightDarkObjectState>();
            Ui.Wire(themed, "objectType", type);
            Ui.Wire(themed, "LightColor", type == LightDarkObject.Type.Text ? Color.black : Color.white);
            Ui.Wire(themed, "darkColor", type == LightDarkObject.Type.Text ? Color.white : Color.gray);
            Ui.Wire(themed, "secondLightColor", chosen);
            Ui.Wire(themed, "secondDarkColor", chosen);
            return themed;
        }
    }
}
