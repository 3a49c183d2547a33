// Stand-in for the engine's player: the board scene (Brainstorm-View): the camera, the notes and
// their template, the creation and modification panels, the note settings and reactions, the
// backlog list, notifications, the organiser's panels, the theme toggle and the user name.
using System.Collections.Generic;
using System.Linq;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static readonly Color[] noteColours = { Color.white, new Color(1, 0.92f, 0.23f), new Color(0.55f, 0.85f, 0.4f), new Color(0.4f, 0.7f, 1), new Color(0.95f, 0.5f, 0.6f) };

        static List<Sprite> Sprites(params string[] names) => names.Select(name =>
        {
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }).ToList();

        static void Board()
        {
            Transform canvas = Canvas();
            var camera = Ui.Add<Camera>("Camera", null);
            camera.orthographicSize = 8;
            camera.transform.position = new Vector3(0, 0, -10);
            var cameraController = camera.gameObject.AddComponent<CameraController>();
            cameraController.raycasterCheck = camera.gameObject.AddComponent<MultiRaycasterCheck>();
            var pinch = camera.gameObject.AddComponent<PinchDetection>();
            pinch.cameraController = cameraController;
            pinch.raycasterCheck = cameraController.raycasterCheck;
            canvas.GetComponent<Canvas>().worldCamera = null;

            var client = Ui.Go("Client").AddComponent<WS_ViewBrainstorm>();
            var colours = Ui.Go("ColorConverter").AddComponent<ColorConverter>();
            var notes = Ui.Go("NoteSystem").AddComponent<NewNoteSystemManager>();
            client.newNoteSystemManager = notes;
            Ui.Wire(notes, "ws", client);
            Ui.Wire(notes, "colorConverter", colours);
            notes.noteShapes = Sprites("square", "bubble", "cloud", "heart", "star");
            notes.noteReactions = Sprites("like", "love", "laugh", "idea");
            // The scene file holds the received note's properties as an object, as it holds every serialized field.
            notes.receivedNoteProperties = new NewNoteProperties();
            GameObject multiple = Ui.Go("MultipleNotes");
            Ui.Wire(notes, "multipleNoteSelectionManager", multiple.AddComponent<MultipleNoteSelectionManager>());
            multiple.AddComponent<MultipleNoteMovementManager>();
            notes.notesParent = Ui.Go("Notes");

            var selector = Ui.Go("SubjectSelector").AddComponent<SubjectSelector>();
            selector.selectSubjectBorder = Ui.Go("Border", selector.transform);
            selector.selectSubjectBorder.AddComponent<FlexibleAnimationController>();

            VoteParts(canvas, client, cameraController, selector);

            var sections = Ui.Go("SectionManager").AddComponent<SectionManager>();
            notes.sectionManager = sections;
            client.sectionManager = sections;
            Ui.Wire(sections, "cam", camera);
            Ui.Wire(sections, "cameraController", cameraController);
            var capture = sections.gameObject.AddComponent<BoxCollider2D>();
            capture.size = new Vector2(2 * camera.orthographicSize * Screen.width / Screen.height, 2 * camera.orthographicSize);
            capture.enabled = false;
            Ui.Wire(sections, "managerCollider", capture);
            sections.sectionParent = Ui.Go("Sections");
            Ui.Wire(sections, "sectionModeBtn", Ui.Button("SectionMode", canvas, "Section", sections.StartSectionCreation));
            SectionParts(canvas, sections);

            var closeUi = Ui.Go("CloseUI").AddComponent<BoxCollider2D>();
            closeUi.transform.position = new Vector3(0, 0, 2);
            closeUi.size = new Vector2(1000, 1000);
            closeUi.enabled = false;

            notes.notePanel = NoteSettings(canvas, camera, notes, closeUi);
            cameraController.notePanel = notes.notePanel;
            Ui.Wire(notes, "notePrefab", NoteTemplate(notes));
            CreationPanels(canvas, notes, colours, cameraController);
            notes.noteViewManager = Backlog(canvas, notes, colours, camera, closeUi);

            var view = Ui.Go("ViewManager").AddComponent<ViewManager>();
            var anonymous = Ui.Add<AnonymousManager>("AnonymousPanel", canvas);
            Transform layout = Ui.Add<VerticalLayoutGroup>("Layout", anonymous.transform).transform;
            Ui.Text("Text", Ui.Add<Image>("Note", layout).transform);
            anonymous.newNoteSystemManager = notes;
            Ui.Button("Confirm", anonymous.transform, "Put it on the board", anonymous.ConfirmNote);
            Ui.Button("Refuse", anonymous.transform, "Refuse", anonymous.RefuseNote);
            Ui.Button("Close", anonymous.transform, "Close", anonymous.ClosePanel);
            view.anonymousCanvas = anonymous.gameObject;
            EngineLoop.executionOrder[typeof(AnonymousManager)] = 10;
            Ui.Go("Organiser").AddComponent<OrganisatorManager>();

            var admin = Ui.Add<Administrator>("Administrator", canvas);
            client.administrator = admin;
            admin.saveBtn = Ui.Button("Save", admin.transform, "Save the board", admin.GetFullBrainstormInfo).gameObject;
            admin.saveBtn.SetActive(false);

            Themed(camera.gameObject, LightDarkObject.Type.Camera, new Color(0.95f, 0.95f, 0.95f), new Color(0.12f, 0.12f, 0.14f));
            Themed(Ui.Add<Image>("Header", canvas).gameObject, LightDarkObject.Type.Image, Color.white, new Color(0.2f, 0.2f, 0.24f));
            var theme = Ui.Add<LightDarkModeManager>("Theme", canvas);
            Ui.Button("Toggle", theme.transform, "Light / dark", theme.ChangeColor);

            var name = Ui.Add<SaveName>("UserName", canvas);
            TMP_InputField nameField = Ui.Input("Name", name.transform, "Your name");
            Ui.Wire(name, "TMP_Name", nameField.textComponent);
            Button saveName = Ui.Button("Save", name.transform, "Save", name.SaveNameLocally);
            saveName.onClick.AddPersistentListener(name.SaveNameOnServer);
        }

        /// <summary>The section template, the section settings and the rename/recolour panel.</summary>
        static void SectionParts(Transform canvas, SectionManager sections)
        {
            GameObject section = Ui.Template("Section");
            var data = section.AddComponent<SectionObject>();
            data.sectionCollider = section.AddComponent<BoxCollider2D>();
            data.sectionCollider.isTrigger = true;
            data.sectionCollider.enabled = false;
            Ui.Add<SpriteRenderer>("Area", section.transform);
            Ui.Add<TextMeshPro>("Name", section.transform);
            data.notesParentInSection = Ui.Go("Children", section.transform).transform;
            data.actualSectionParent = sections.sectionParent.transform;
            Ui.Wire(sections, "sectionPrefab", section);
            Ui.Wire(sections, "sectionImageBorder", Ui.Go("SectionBorder", canvas, false));

            var panel = Ui.Add<SectionPanel>("SectionPanel", canvas);
            sections.sectionPanel = panel;
            panel.sectionManager = sections;
            panel.sectionSettings = Ui.Go("Settings", panel.transform, false);
            Ui.Button("Modify", panel.sectionSettings.transform, "Rename / colour", panel.ModifySection);
            Ui.Button("Delete", panel.sectionSettings.transform, "Delete", panel.DeleteSection);

            GameObject modify = Ui.Go("ModifySection", canvas, false);
            Ui.Wire(sections, "modifySectionPanel", modify);
            TMP_InputField name = Ui.Input("Name", modify.transform, "Section name");
            Ui.Wire(sections, "sectionTextPanel", name);
            name.onValueChanged.AddPersistentListener(_ => sections.newName((TextMeshProUGUI)name.textComponent));
            Image preview = Ui.Add<Image>("Colour", modify.transform);
            Ui.Wire(sections, "sectionImagePanel", preview);
            for (int i = 0; i < noteColours.Length; i++)
            {
                Image swatch = Ui.Add<Image>("Colour" + i, modify.transform);
                swatch.color = noteColours[i] * 0.8f;
                Button b = swatch.gameObject.AddComponent<Button>();
                b.onClick.AddPersistentListener(() => sections.NewColor(swatch));
                b.onClick.AddPersistentListener(() => preview.color = swatch.color);
            }
            Button validate = Ui.Button("Validate", modify.transform, "Validate", sections.SetNewValue);
            validate.onClick.AddPersistentListener(() => modify.SetActive(false));
        }

        /// <summary>The notification template, kept with the GameManager (it shows on the board's canvas).</summary>
        static void Notifications(GameManager gameManager)
        {
            gameManager.notificationManager = gameManager.gameObject.AddComponent<NotificationManager>();
            GameObject holder = Ui.Go("Prefabs", gameManager.transform, false);
            GameObject notification = Ui.Go("Notification", holder.transform);
            var notificationObject = notification.AddComponent<NotificationObject>();
            notificationObject.notifBkgd = (RectTransform)notification.transform;
            notificationObject.notifBkgd.sizeDelta = new Vector2(100, 60);
            notificationObject.openCurve = new AnimationCurve();
            notificationObject.notifText = Ui.Text("Text", notification.transform);
            notificationObject.notifNumber = Ui.Text("Number", Ui.Go("Badge", notification.transform, false).transform);
            Ui.Button("Open", notification.transform, "Show", notificationObject.ShowAnonymousPanel);
            gameManager.notificationManager.notificationPrefab = notification;
        }

        /// <summary>An object that takes the light or the dark colour with the theme.</summary>
        static void Themed(GameObject target, LightDarkObject.Type type, Color light, Color dark)
        {
            var themed = target.AddComponent<LightDarkObject>();
            Ui.Wire(themed, "objectType", type);
            Ui.Wire(themed, "LightColor", light);
            Ui.Wire(themed, "darkColor", dark);
        }

        /// <summary>The note template: children in the order the scripts index them.</summary>
        static GameObject NoteTemplate(NewNoteSystemManager notes)
        {
            GameObject note = Ui.Template("note");
            note.AddComponent<SpriteRenderer>();
            var gestion = note.AddComponent<NoteGestion>();
            var movement = note.AddComponent<NoteMovement>();
            Ui.Add<SpriteRenderer>("Emission", note.transform);
            Ui.Add<TextMeshPro>("NameTMP", note.transform);
            Ui.Add<TextMeshPro>("NoteTMP", note.transform);
            var reactions = Ui.Add<NoteReaction>("Reactions", note.transform);
            reactions.transform.localPosition = new Vector3(0, -0.7f, -0.01f);
            reactions.gameObject.AddComponent<SpriteRenderer>();
            reactions.noteGestion = gestion;
            movement.settingsAnchor = Ui.Go("SettingsAnchor", note.transform).transform;
            Ui.Go("NewBadge", note.transform);
            movement.noteBorder = Ui.Add<SpriteRenderer>("Border", note.transform);
            Ui.Wire(movement, "mask", Ui.Go("Mask", note.transform, false));

            reactions.showMoreReaction = Ui.Add<ShowMoreReaction>("ShowMore", reactions.transform);
            reactions.hideMoreReaction = Ui.Add<HideMoreReaction>("HideMore", reactions.transform);
            GameObject reaction = Ui.Template("Reaction");
            reaction.AddComponent<BoxCollider2D>();
            Ui.Wire(reaction.AddComponent<ReactionObject>(), "reactionSpriteRenderer", Ui.Add<SpriteRenderer>("Emoji", reaction.transform));
            Ui.Add<TextMeshPro>("Count", reaction.transform);
            reactions.reactionPrefab = reaction;
            return note;
        }

        /// <summary>The settings beside a pressed note: modify, react (an emoji each), delete.</summary>
        static NotePanel NoteSettings(Transform canvas, Camera camera, NewNoteSystemManager notes, BoxCollider2D closeUi)
        {
            var panel = Ui.Add<NotePanel>("NotePanel", canvas);
            Ui.Wire(panel, "Camera", camera);
            Ui.Wire(panel, "RectTransform", panel.transform);
            Ui.Wire(panel, "ParentCanvas", canvas.GetComponent<Canvas>());
            Ui.Wire(panel, "headerTransform", Ui.Go("HeaderArea", canvas).transform);
            GameObject background = Ui.Go("ReactionBackground", panel.transform, false);
            Ui.Wire(panel, "reactionBackground", background);
            var settings = Ui.Add<SettingsObject>("Settings", panel.transform);
            panel.noteSettings = settings.gameObject;
            Ui.Wire(settings, "notePanel", panel);
            Ui.Wire(settings, "closeUICollider", closeUi);
            Ui.Wire(settings, "reactionBackground", background);
            Ui.Wire(settings, "newNoteSystemManager", notes);
            foreach (string action in new[] { "Modify", "React", "Delete" })
            {
                Button b = Ui.Button(action, settings.transform, action);
                b.onClick.AddPersistentListener(() => settings.NoteSettingsInteraction(b.gameObject));
                Ui.Wire(settings, action == "Modify" ? "modifyObject" : action == "React" ? "reactionObject" : "deleteObject", b.gameObject);
            }
            Transform emojis = Ui.Go("Emojis", settings.transform).transform;
            foreach (Sprite sprite in notes.noteReactions)
            {
                Button emoji = Ui.Button(sprite.name, emojis, null);
                ((Image)emoji.targetGraphic).sprite = sprite;
                emoji.onClick.AddPersistentListener(() => settings.NoteSettingsInteraction(emoji.gameObject));
            }
            panel.noteSettings.SetActive(false);

            panel.reactionPanel = Ui.Go("ReactionUsers", panel.transform, false);
            panel.reactionUserList = Ui.Add<ReactionUserList>("List", panel.reactionPanel.transform);
            Ui.Wire(panel.reactionUserList, "newNoteSystemManager", notes);
            Ui.Wire(panel.reactionUserList, "emojiSprite", Ui.Add<SpriteRenderer>("Emoji", panel.reactionPanel.transform));
            GameObject user = Ui.Template("User");
            Ui.Text("Name", user.transform);
            Ui.Wire(panel.reactionUserList, "userPrefab", user);
            Ui.Button("Close", panel.reactionPanel.transform, "X", () => panel.reactionPanel.SetActive(false));
            return panel;
        }

        /// <summary>The panels that create a note and modify one, with their colours and shapes.</summary>
        static void CreationPanels(Transform canvas, NewNoteSystemManager notes, ColorConverter colours, CameraController cameraController)
        {
            var info = Ui.Add<PanelInformation>("Panels", canvas);
            var creator = Ui.Add<CreatorNote>("CreateNote", info.transform);
            info.panelCreerNote = creator.gameObject;
            creator.newNoteSystemManager = notes;
            creator.cameraController = cameraController;
            creator.notePreview = Ui.Add<Image>("Preview", creator.transform);
            creator.notePreviewBack = Ui.Add<Image>("PreviewBack", creator.transform);
            creator.notePreviewBackMask = Ui.Add<Image>("PreviewBackMask", creator.transform);
            creator.noteText = Ui.Input("Text", creator.transform, "Your idea");
            creator.switchAnonym = Ui.Go("Anonymous", creator.transform);
            creator.switchAnonym.AddComponent<SwitchManager>();
            Ui.Button("Anonymous", creator.switchAnonym.transform, "Anonymous", () => { var s = creator.switchAnonym.GetComponent<SwitchManager>(); s.isOn = !s.isOn; });
            creator.colorPicker = Ui.Add<ColorPickerExampleScript>("Colours", creator.transform);
            creator.colorPicker.picker = Ui.Go("Picker", creator.colorPicker.transform, false);
            Ui.Button("Open", creator.colorPicker.transform, "More colours", () => creator.colorPicker.ChooseColorButtonClick(false));
            ColourButtons(creator.transform, creator.notePreview);
            ShapeButtons(creator.transform, notes, creator.notePreview);
            creator.noteEffect = NoteEffect(creator.transform);
            creator.confirmBtn = Ui.Button("Confirm", creator.transform, "Publish", creator.Confirm);
            creator.noteEffect.sendButton = creator.confirmBtn;
            Ui.Button("Close", creator.transform, "X", creator.ClosePanel);
            ConfirmButton(creator.gameObject, creator.confirmBtn, creator.noteText, notes, creator.noteEffect);
            Ui.Button("NewNote", canvas, "New note", creator.OpenPanel);

            GameObject modify = Ui.Go("ModifyNote", info.transform);
            info.panelModifierNote = modify;
            Transform body = Ui.Go("Body", modify.transform).transform;
            Image colour = Ui.Add<Image>("ModifierCouleurNoteInfo", body);
            TMP_InputField text = Ui.Input("ModifierTextNote", body, "Your idea");
            ColourButtons(body, colour);
            ShapeButtons(body, notes, colour);
            Button update = Ui.Button("Confirm", body, "Update", () => notes.NewColor(colour));
            update.onClick.AddPersistentListener(() => notes.ConfirmNote("update"));
            update.onClick.AddPersistentListener(() => modify.SetActive(false));
            ConfirmButton(modify, update, text, notes, null);
            Ui.Button("Close", body, "X", () => modify.SetActive(false));
        }

        static void ColourButtons(Transform parent, Image preview)
        {
            for (int i = 0; i < noteColours.Length; i++)
            {
                var colour = Ui.Add<SelectClassicColor>("Colour" + i, parent);
                colour.color = noteColours[i];
                colour.notePreview = preview;
                Button b = colour.gameObject.AddComponent<Button>();
                b.onClick.AddPersistentListener(colour.SetColor);
            }
        }

        static void ShapeButtons(Transform parent, NewNoteSystemManager notes, Image preview)
        {
            for (int i = 0; i < notes.noteShapes.Count; i++)
            {
                int shape = i;
                Button b = Ui.Button("Shape" + i, parent, notes.noteShapes[i].name, () => notes.NewShape(shape));
                b.onClick.AddPersistentListener(() => preview.sprite = notes.noteShapes[shape]);
            }
        }

        /// <summary>The confirm button follows the text: off while it is empty.</summary>
        static void ConfirmButton(GameObject panel, Button confirm, TMP_InputField text, NewNoteSystemManager notes, NoteEffect effect)
        {
            var manager = panel.AddComponent<ConfirmBtnManager>();
            Ui.Wire(manager, "confirmTextBtn", confirm.GetComponentInChildren<TextMeshProUGUI>());
            Ui.Wire(manager, "confirmBtn", confirm);
            Ui.Wire(manager, "confirmInputField", text);
            Ui.Wire(manager, "noteSystemManager", notes);
            Ui.Wire(manager, "noteEffect", effect);
            text.onValueChanged.AddPersistentListener(_ => manager.checkInputField());
        }

        /// <summary>The peel effect on the creation panel: four corner handles, the back and its mask.</summary>
        static NoteEffect NoteEffect(Transform parent)
        {
            var effect = Ui.Add<NoteEffect>("Effect", parent);
            effect.noteBack = Ui.Go("Back", effect.transform, false);
            effect.mask = Ui.Go("Mask", effect.transform, false).transform;
            effect.noteBackPivot = Ui.Go("Pivot", effect.transform).transform;
            effect.signPoint = Ui.Go("Sign", effect.transform).transform;
            string[] corners = { "TopLeft", "TopRight", "BottomLeft", "BottomRight" };
            Transform visual = Ui.Go("Points", effect.transform).transform;
            List<GameObject> points = corners.Select(c => Ui.Go(c, visual)).ToList();
            Transform handles = Ui.Go("Handles", effect.transform).transform;
            Transform sb = Ui.Go("SB", effect.transform).transform, eb = Ui.Go("EB", effect.transform).transform, st = Ui.Go("ST", effect.transform).transform;
            foreach (string corner in corners)
            {
                var handle = Ui.Add<Image>(corner, handles);
                var drag = handle.gameObject.AddComponent<DragPoint>();
                drag.noteEffect = effect;
                drag.parent = visual.gameObject;
                drag.back = effect.noteBack;
                drag.mask = effect.mask.gameObject;
                drag.points = points;
                drag.SB = sb;
                drag.EB = eb;
                drag.ST = st;
                effect.points.Add(handle);
            }
            return effect;
        }

        /// <summary>The backlog: every note, hidden ones too, with show/hide and go-to options.</summary>
        static NoteViewManager Backlog(Transform canvas, NewNoteSystemManager notes, ColorConverter colours, Camera camera, BoxCollider2D closeUi)
        {
            var backlog = Ui.Add<NoteViewManager>("Backlog", canvas);
            var animation = backlog.gameObject.AddComponent<FlexibleAnimationController>();
            Ui.Wire(backlog, "flexibleAnimationController", animation);
            Ui.Wire(backlog, "noteSystemManager", notes);
            Ui.Wire(backlog, "colorConverter", colours);
            Transform list = Ui.Go("List", backlog.transform).transform;
            Ui.Wire(backlog, "noteViewsParent", list);
            var toggle = Ui.Add<SettingBtn>("Open", canvas);
            toggle.animationController = animation;
            toggle.closeUiView = closeUi;
            Button open = toggle.gameObject.AddComponent<Button>();
            open.onClick.AddPersistentListener(toggle.TogglePanel);
            open.onClick.AddPersistentListener(backlog.UpdateNoteViewState);

            GameObject entry = Ui.Template("NoteView");
            var gestion = entry.AddComponent<NoteGestion>();
            var ui = entry.AddComponent<UiNotesObject>();
            entry.AddComponent<EventTrigger>();
            entry.AddComponent<Button>().onClick.AddPersistentListener(gestion.ClickObject);
            ui.noteShape = Ui.Add<Image>("Shape", entry.transform);
            ui.noteTMP = Ui.Text("Text", entry.transform);
            ui.creatorNameTMP = Ui.Text("Creator", entry.transform);
            ui.noteResize = entry.AddComponent<ResizeUiNote>();
            ui.noteResize.noteTMP = ui.noteTMP;
            ui.noteResize.creatorNameTMP = ui.creatorNameTMP;
            ui.pin = Ui.Go("Pin", entry.transform).transform;
            gestion.uiNotesObject = ui;
            Ui.Wire(backlog, "noteViewPrefab", entry);

            var options = Ui.Add<NoteViewOptions>("Options", backlog.transform);
            Ui.Wire(backlog, "noteViewOptions", options);
            Ui.Wire(options, "noteSystemManager", notes);
            Ui.Wire(options, "noteViewManager", backlog);
            Ui.Wire(options, "mainCamera", camera);
            GameObject showHide = Ui.Button("ShowHide", options.transform, null, options.ShowHideNote).gameObject;
            Ui.Wire(options, "showHideOption", showHide);
            Ui.Wire(options, "showHideTMP", Ui.Text("Label", showHide.transform));
            Ui.Wire(options, "showHideSprites", new List<GameObject> { Ui.Go("Shown", showHide.transform), Ui.Go("Hidden", showHide.transform, false) });
            GameObject goTo = Ui.Button("GoTo", options.transform, "Go to", options.ReplaceCameraOnNote).gameObject;
            Ui.Wire(options, "goToOption", goTo);
            showHide.SetActive(false);
            goTo.SetActive(false);
            return backlog;
        }
    }
}
