/*
 * Creates, edits, hides and repositions brainstorm notes, keeping one slot for the user's own
 * edits and one for notes arriving from the session. User input goes through the New* setters into
 * localNoteProperties and raises a change flag for each property touched. ConfirmNote then either
 * sends a whole note or a JSON diff of the flagged properties over ws, and ResetNote clears the
 * slot and the flags. Incoming data goes through SetNewNoteProperties, CheckIfNoteExists and
 * SetNotePropertiesFromUpdate, which fill receivedNoteProperties or find receivedNoteToUpdate
 * before applying changes. Scene objects are looked up by note id in notesDictionary, and
 * TMPDistribution must rebind the shared noteText and noteName fields to the right note before any
 * text or text color is written.
 */
using System.Collections.Generic;
using System.Linq;
using Michsky.UI.ModernUIPack;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewNoteSystemManager : MonoBehaviour
{
    /// <summary>
    /// Socket endpoint used by SendNote for every outgoing message.
    /// </summary>
    [SerializeField] private WS_ViewBrainstorm ws;
    public GameManager gameManager;
    public NoteReaction noteReaction;
    [SerializeField] private ColorConverter colorConverter;
    /// <summary>
    /// Working copy of the note the local user is creating or editing; the New* setters write here
    /// and ConfirmNote reads it.
    /// </summary>
    public NewNoteProperties localNoteProperties;
    /// <summary>
    /// Working copy of a note described by an incoming message, filled by SetNewNoteProperties
    /// before CreateNote(true) runs.
    /// </summary>
    public NewNoteProperties receivedNoteProperties;
    [SerializeField] private MultipleNoteSelectionManager multipleNoteSelectionManager;
    public NoteViewManager noteViewManager;
    public SectionManager sectionManager;

    /// <summary>
    /// Indexed by shapeIndex in ChangeNoteShape, so its order must match the layout cases 0 to 4
    /// there.
    /// </summary>
    public List<Sprite> noteShapes = new List<Sprite>();

    /// <summary>
    /// Indexed by reactionIndex when reactions of a received note are rebuilt in CreateNote.
    /// </summary>
    public List<Sprite> noteReactions = new List<Sprite>();

    /// <summary>
    /// Per-user counter that forms the suffix of local note ids, e.g. member "m" with counter 3
    /// gives "m#3".
    /// </summary>
    public int noteNumber;
    private Camera cam;

    [SerializeField] private GameObject notePrefab;
    public GameObject notesParent;
    /// <summary>
    /// Scene object being edited locally; set by SetUpdateNote and read by UpdateNote, HideNote and
    /// SetNotePropertiesFromUpdate.
    /// </summary>
    public GameObject localNoteToUpdate;
    /// <summary>
    /// Scene object targeted by an incoming update or hide; set by CheckIfNoteExists.
    /// </summary>
    public GameObject receivedNoteToUpdate;

    /// <summary>
    /// Maps note id to its scene object, only for notes that were instantiated, meaning visible
    /// ones.
    /// </summary>
    public Dictionary<string, GameObject> notesDictionary = new Dictionary<string, GameObject>();

    //Comparing new properties to changes
    private bool textChanged = false;
    private bool colorChanged = false;
    private bool shapeChanged = false;
    private bool positionChanged = false;
    private bool isAnonymeChanged = false;

    [Header("Panel")] [SerializeField] public NotePanel notePanel;

    /// <summary>
    /// Shared handles that TMPDistribution repoints to the text children of whichever note is being
    /// handled, so they are only valid for the last note passed to it.
    /// </summary>
    [Header("NOTE TMP")] public TextMeshPro noteText;
    public TextMeshPro noteName;
    private TextMeshPro[] listTextNote;
    /// <summary>
    /// Shader property id looked up once and reused for every emission color write.
    /// </summary>
    private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");

    private void Start()
    {
        #region Instantiation properties

        // Replaces the local slot with a fresh instance and clears all change flags before any
        // input arrives.
        ResetNote(false);

        #endregion

        cam = Camera.main;
        // Looked up at start, replacing any reference assigned in the inspector.
        gameManager = FindFirstObjectByType<GameManager>();
        sectionManager = FindFirstObjectByType<SectionManager>();
    }


    public void NewPosition(Vector3 position, bool notePicked)
    {
        // Rounds x and y to two decimals, e.g. 1.23456 becomes 1.23, while z is kept as is.
        localNoteProperties.position = new Vector3((float)System.Math.Round(position.x, 2), (float)System.Math.Round(position.y, 2),
            position.z);
        localNoteProperties.isPicked = notePicked;
        positionChanged = true;
    }

    public void NewText(string text)
    {
        localNoteProperties.text = text;
        textChanged = true;
    }

    public void NewColor(Image imageColor)
    {
        // Stores the picked color as a string and derives the text and name colors from it through
        // ColorConverter, so all three change together.
        localNoteProperties.color = colorConverter.ColorToString(imageColor.color);
        localNoteProperties.textColor = colorConverter.ColorToString(colorConverter.ChangeTextColor(imageColor.color));
        localNoteProperties.creatorNameColor = colorConverter.ColorToString(colorConverter.ChangeNameColor(imageColor.color));
        colorChanged = true;
    }

    public void NewAnonymeState(GameObject anonymeToggle)
    {
        // Reads the switch state from the given toggle object, which must carry a SwitchManager
        // component.
        SwitchManager anonymeSwitch = anonymeToggle.GetComponent<SwitchManager>();
        localNoteProperties.isAnonymous = anonymeSwitch.isOn;
        // Marked as changed either way, so a switch turned off also gets into the update JSON.
        isAnonymeChanged = true;
    }

    public void NewShape(int shapeIndex)
    {
        // The index must be valid for noteShapes, since ChangeNoteShape indexes that list
        // directly.
        localNoteProperties.shapeIndex = shapeIndex;
        shapeChanged = true;
    }

    /// <summary>
    /// Dispatches on "create" or "update"; any other value is only logged, and in every case the
    /// local slot and flags are reset afterwards.
    /// </summary>
    public void ConfirmNote(string state)
    {
        switch (state)
        {
            case "create":
                // Only a named note is built locally before sending. An anonymous note only gets its
                // id and a camera-centred position, and is sent as "anonymous note" for the
                // organiser to approve; no local object is created here.
                CreateNote(false);
                if (!localNoteProperties.isAnonymous)
                {
                    SendNote("new note", JsonUtility.ToJson(localNoteProperties));
                }
                else
                {
                    SendNote("anonymous note", JsonUtility.ToJson(localNoteProperties));
                }

                break;

            case "update":
                // UpdateNote needs localNoteToUpdate set by SetUpdateNote beforehand, since it
                // reads that object's transform and components.
                SendNote("update note", UpdateNote());
                break;

            default:
                Debug.Log("cant confirm the note state :" + state);
                UserLogManager.Instance.AddLog("State not recognized : " + state);
                break;
        }

        // Assigns fresh values to the local slot, so the properties already handed to a created
        // note or the note list are not cleared by this.
        ResetNote(false);
    }

    #region WebSocket methods

    /// <summary>
    /// Check if the note is represented by nounce and id
    /// </summary>
    /// <param name="receiveNote"></param>
    public void CheckIfMyNote(bool receiveNote)
    {
        // Takes the part before the first '#', e.g. "m#3" gives "m"; when it matches this member,
        // the counter moves forward so ids created locally afterwards follow it.
        string creatorId = receivedNoteProperties.id.Split('#')[0];
        if (receiveNote && creatorId == gameManager.idMember)
        {
            noteNumber++;
        }
    }

    /// <summary>
    /// create a new note in the live session and assign some variable if the note is an anonyme note 
    /// </summary>
    /// <param name="receiveNote"></param>
    public void CreateNote(bool receiveNote)
    {
        // A local note gets a new id from the incremented counter; an anonymous one also gets a
        // camera-centred position and returns before anything is shown or listed.
        if (!receiveNote)
        {
            noteNumber++;
            localNoteProperties.id = gameManager.idMember + "#" + noteNumber;
            if (localNoteProperties.isAnonymous)
            {
                localNoteProperties.position = new Vector3((float)System.Math.Round(cam.transform.position.x, 2),
                    (float)System.Math.Round(cam.transform.position.y, 2), 0);
                return;
            }
        }

        // Creates the container object on first use if none is assigned.
        if (!notesParent)
        {
            notesParent = new GameObject("--- NOTES ---");
        }

        //notes in the backlog
        noteViewManager.noteViewNotesList.Add(receiveNote ? receivedNoteProperties : localNoteProperties);
        if (!receiveNote)
        {
            if (!localNoteProperties.isVisible) return;
        }
        else
        {
            if (!receivedNoteProperties.isVisible) return;
        }

        // From here on only visible notes continue; everything below sets up the new scene object.
        GameObject note = Instantiate(notePrefab, notesParent.transform);
        NoteGestion noteGestion = note.GetComponent<NoteGestion>();

        //assign the note properties
        if (!receiveNote)
        {
            noteGestion.note = localNoteProperties;
            noteViewManager.UpdateNoteViewState();
        }
        else
        {
            noteGestion.note = receivedNoteProperties;
            noteViewManager.UpdateNoteViewState();
        }

        //add somme notes property
        notesDictionary[receiveNote ? receivedNoteProperties.id : localNoteProperties.id] = note;
        // The first container used is passed on to the selection manager once; later calls keep
        // it.
        if (!multipleNoteSelectionManager.defaultNoteParent)
        {
            multipleNoteSelectionManager.defaultNoteParent = notesParent;
        }

        //translate the notes with locale or send properties
        if (!receiveNote)
        {
            // A local note spawns at the camera's x and y rounded to two decimals and at z 0, in
            // the container's local space, and that position is written back into the properties
            // that get sent.
            Vector3 spawnPos = new Vector3((float)System.Math.Round(cam.transform.position.x, 2),
                (float)System.Math.Round(cam.transform.position.y, 2), 0);
            localNoteProperties.position = spawnPos;
            note.transform.localPosition = spawnPos;
        }
        else
        {
            note.transform.localPosition = receivedNoteProperties.position;
        }

        //slight angle
        note.transform.Rotate(0, 0, UnityEngine.Random.Range(-5, 5));

        //notes components assignment
        #region TmpTexts assignment

        TMPDistribution(note);

        #endregion

        #region My notes

        if (!receiveNote)
        {
            // Renderer color, material color and emission color all get the same base color.
            note.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(localNoteProperties.color);
            note.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(localNoteProperties.color);
            note.GetComponent<SpriteRenderer>().material
                .SetColor(EmissionColor, colorConverter.StringToColor(localNoteProperties.color));
            ChangeNoteShape(note, localNoteProperties.shapeIndex);

            noteText.text = localNoteProperties.text;
            // The shown name is either "Anonymous" or the user's name, and that string is also
            // stored as creatorName.
            noteName.text = localNoteProperties.isAnonymous ? "Anonymous" : gameManager.userName;

            localNoteProperties.creatorName = noteName.text;
            localNoteProperties.isVisible = true;
            // Local text colors are derived from the base color here, while received notes use the
            // textColor and creatorNameColor strings they carry.
            noteText.color = colorConverter.ChangeTextColor(colorConverter.StringToColor(localNoteProperties.color));
            noteName.color = colorConverter.ChangeNameColor(colorConverter.StringToColor(localNoteProperties.color));
        }

        #endregion
        #region Others notes

        else
        {
            note.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(receivedNoteProperties.color);
            note.GetComponent<SpriteRenderer>().material.color =
                colorConverter.StringToColor(receivedNoteProperties.color);
            note.GetComponent<SpriteRenderer>().material
                .SetColor(EmissionColor, colorConverter.StringToColor(receivedNoteProperties.color));
            ChangeNoteShape(note, receivedNoteProperties.shapeIndex);

            noteText.text = receivedNoteProperties.text;
            // An anonymous received note has its creatorName overwritten with "Anonymous" in the
            // properties as well as on screen.
            if (!receivedNoteProperties.isAnonymous)
            {
                noteName.text = receivedNoteProperties.creatorName;
            }
            else
            {
                receivedNoteProperties.creatorName = "Anonymous";
                noteName.text = "Anonymous";
            }

            noteText.color = colorConverter.StringToColor(receivedNoteProperties.textColor);
            noteName.color = colorConverter.StringToColor(receivedNoteProperties.creatorNameColor);
            // Only received notes are moved into a section at creation; CheckIfParentExists leaves
            // the note where it is if no section has that id.
            if (receivedNoteProperties.parentId != string.Empty)
            {
                CheckIfParentExists(note, receivedNoteProperties.parentId, true);
            }
        }

        #endregion

        // The collider is added after ChangeNoteShape has set the sprite, so the outline Unity
        // builds for it from the sprite follows the chosen shape.
        note.AddComponent<PolygonCollider2D>();
        note.GetComponent<PolygonCollider2D>().isTrigger = true;
        // The sixth child of the prefab is switched off if it is active.
        if (note.transform.GetChild(5).gameObject.activeSelf)
        {
            note.transform.GetChild(5).gameObject.SetActive(false);
        }

        //if we connect to the session NewNoteProperties has reactions on the note to update, we split them and send each for the note to create them locally
        if (receiveNote)
        {
            // Each stored reaction is rebuilt through NewLocalReaction with its sprite, looked up
            // by reactionIndex, and its user ids; a reactionIndex outside noteReactions throws.
            if (receivedNoteProperties.reactionListWrapper.reactionList.Count > 0)
            {
                noteReaction = note.GetComponentInChildren<NoteReaction>();
                for (int i = 0; i < receivedNoteProperties.reactionListWrapper.reactionList.Count; i++)
                {
                    // Without a NoteReaction child the method stops here; the note is already
                    // fully set up at this point.
                    if (noteReaction == null)
                        return;
                    noteReaction.NewLocalReaction(
                        noteReactions[
                            receivedNoteProperties.reactionListWrapper.reactionList[i].reactionIndex],
                        receivedNoteProperties.reactionListWrapper.reactionList[i].usersId, true);
                }
            }
        }
    }

    /// <summary>
    /// Create a json that match the changement that the user has made 
    /// </summary>
    public string UpdateNote()
    {
        // Builds a JSON object holding the id plus only the properties whose flags are set,
        // applying each change to localNoteToUpdate along the way.
        JObject updateTextJson = new JObject();

        updateTextJson["id"] = localNoteProperties.id;

        // Rebinds noteText and noteName to the edited note before the text and color branches
        // write to them.
        TMPDistribution(localNoteToUpdate);
        // A position change sends only id, position and isPicked and returns at once, skipping the
        // other flags and the list update below.
        if (positionChanged)
        {
            // Reads the object's current transform, not the value stored by NewPosition; x 3.14159
            // goes out as 3.14, while z is not rounded.
            updateTextJson["position"] = new JObject()
            {
                ["x"] = (float)System.Math.Round(localNoteToUpdate.transform.localPosition.x, 2),
                ["y"] = (float)System.Math.Round(localNoteToUpdate.transform.localPosition.y, 2),
                ["z"] = localNoteToUpdate.transform.localPosition.z,
            };
            // The stored position keeps the unrounded transform value, unlike the rounded numbers
            // in the JSON.
            localNoteProperties.position = localNoteToUpdate.transform.localPosition;
            updateTextJson["isPicked"] = localNoteProperties.isPicked;
            return updateTextJson.ToString();
        }

        if (textChanged)
        {
            UserLogManager.Instance.AddLog("Update note text");
            updateTextJson["text"] = localNoteProperties.text;
            noteText.text = localNoteProperties.text;
        }

        if (colorChanged)
        {
            UserLogManager.Instance.AddLog("Update note color");
            updateTextJson["color"] = localNoteProperties.color;
            updateTextJson["textColor"] = localNoteProperties.textColor;
            updateTextJson["creatorNameColor"] = localNoteProperties.creatorNameColor;
            localNoteToUpdate.GetComponent<SpriteRenderer>().color =
                colorConverter.StringToColor(localNoteProperties.color);
            localNoteToUpdate.GetComponent<SpriteRenderer>().material.color =
                colorConverter.StringToColor(localNoteProperties.color);
            localNoteToUpdate.GetComponent<SpriteRenderer>().material
                .SetColor(EmissionColor, colorConverter.StringToColor(localNoteProperties.color));
            noteText.color = colorConverter.StringToColor(localNoteProperties.textColor);
            noteName.color = colorConverter.StringToColor(localNoteProperties.creatorNameColor);
        }

        if (shapeChanged)
        {
            UserLogManager.Instance.AddLog("Update note shape");
            updateTextJson["shapeIndex"] = localNoteProperties.shapeIndex;
            ChangeNoteShape(localNoteToUpdate, localNoteProperties.shapeIndex);
        }

        // Sent whenever the toggle was touched, whatever its final state.
        if (isAnonymeChanged)
        {
            updateTextJson["isAnonymous"] = localNoteProperties.isAnonymous;
        }

        // The list entry and the note's NoteGestion both receive the edited properties, since
        // SetUpdateNote worked on a separate instance.
        noteViewManager.UpdateNoteInList(localNoteProperties);
        localNoteToUpdate.GetComponent<NoteGestion>().note = localNoteProperties;

        return updateTextJson.ToString();
    }

    /// <summary>
    /// Handles a hide started here (false) or one received from the session (true); both drop the
    /// note from notesDictionary and destroy its object.
    /// </summary>
    public void HideNote(bool receiveNote)
    {
        if (!receiveNote)
        {
            // A note inside a section is handed to the section manager with its parent id and its
            // own id before parentId is cleared.
            if (localNoteProperties.parentId != string.Empty)
            {
                sectionManager.GetSectionByID(localNoteProperties.parentId, localNoteProperties.id);
            }

            // The hide message carries only the id, isVisible false and an empty parentId.
            JObject updateText = new JObject();
            updateText["id"] = localNoteProperties.id;
            updateText["isVisible"] = false;
            updateText["parentId"] = string.Empty;
            localNoteProperties.isVisible = false;
            localNoteProperties.parentId = string.Empty;
            // The local note stays in the note list, now marked invisible and without a parent.
            noteViewManager.UpdateNoteInList(localNoteProperties);
            notesDictionary.Remove(localNoteProperties.id);
            UserLogManager.Instance.AddLog("Hide note " + localNoteProperties.id);
            SendNote("hide note", updateText.ToString());
            // Destroys the object set by SetUpdateNote, after the message has been sent.
            Destroy(localNoteToUpdate);
        }
        else
        {
            // A received hide removes the note from the list entirely, unlike the local branch,
            // which keeps it there marked invisible; receivedNoteToUpdate must have been set by
            // CheckIfNoteExists.
            noteViewManager.RemoveNoteInList(receivedNoteToUpdate.GetComponent<NoteGestion>().note);
            notesDictionary.Remove(receivedNoteToUpdate.GetComponent<NoteGestion>().note.id);
            Destroy(receivedNoteToUpdate);
        }
    }

    /// <summary>
    /// Take a note json properties and set that node to a variable receivedNoteToUpdate if the note exists
    /// </summary>
    /// <param name="noteProperties"> note json</param>
    public void CheckIfNoteExists(string noteProperties)
    {
        // Only the id of the parsed note is used for the lookup.
        var note = JsonUtility.FromJson<NewNoteProperties>(noteProperties);
        // When the id is unknown, receivedNoteToUpdate is left as it was.
        if (notesDictionary.TryGetValue(note.id, out var noteGameObject))
        {
            receivedNoteToUpdate = noteGameObject;
            // Rebinds the shared text handles so later updates write into this note's texts.
            TMPDistribution(receivedNoteToUpdate);
        }
    }

    /// <summary>
    /// Set the node properties depending on the update properties 
    /// </summary>
    /// <param name="updateProperties"> json properties that has been modify </param>
    /// <param name="receivedNote"> check who send the note to update, us or someone else ?</param>
    public void SetNotePropertiesFromUpdate(string updateProperties, bool receivedNote)
    {
        #region local update
        // Each key found in the JSON is written to three places: the working properties, the
        // visible object, and the note's NoteGestion properties; missing keys leave those values
        // as they are.
        JObject noteJObject = JObject.Parse(updateProperties);
        if (!receivedNote)
        {
            // Requires localNoteToUpdate to be set, as by SetUpdateNote.
            var note = localNoteToUpdate.GetComponent<NoteGestion>();
            #region assignation in the local note
            TMPDistribution(localNoteToUpdate);
            if (noteJObject.TryGetValue("id", out JToken valueId))
            {
                localNoteProperties.id = valueId.ToString();
                note.note.id = localNoteProperties.id;
            }

            if (noteJObject.TryGetValue("position", out JToken valuePosition))
            {
                // The position keys are read as floats; the object's local position and both
                // property copies are set to the result.
                localNoteProperties.position = new Vector3(
                    valuePosition.Value<float>("x"),
                    valuePosition.Value<float>("y"),
                    valuePosition.Value<float>("z"));
                localNoteToUpdate.transform.localPosition = localNoteProperties.position;
                note.note.position = localNoteProperties.position;
            }

            if (noteJObject.TryGetValue("color", out JToken valueColor))
            {
                localNoteProperties.color = valueColor.ToString();
                localNoteToUpdate.GetComponent<SpriteRenderer>().color =
                    colorConverter.StringToColor(localNoteProperties.color);
                localNoteToUpdate.GetComponent<SpriteRenderer>().material.color =
                    colorConverter.StringToColor(localNoteProperties.color);
                localNoteToUpdate.GetComponent<SpriteRenderer>().material
                    .SetColor(EmissionColor, colorConverter.StringToColor(localNoteProperties.color));
                note.note.color = localNoteProperties.color;
            }

            if (noteJObject.TryGetValue("text", out JToken valueText))
            {
                localNoteProperties.text = valueText.ToString();
                noteText.text = localNoteProperties.text;
                note.note.text = localNoteProperties.text;
            }

            if (noteJObject.TryGetValue("textColor", out JToken valueTextColor))
            {
                localNoteProperties.textColor = valueTextColor.ToString();
                noteText.color = colorConverter.StringToColor(localNoteProperties.textColor);
                note.note.textColor = localNoteProperties.textColor;
            }

            if (noteJObject.TryGetValue("creatorNameColor", out JToken valueCreatorNameColor))
            {
                localNoteProperties.creatorNameColor = valueCreatorNameColor.ToString();
                noteName.color = colorConverter.StringToColor(localNoteProperties.creatorNameColor);
                note.note.creatorNameColor = localNoteProperties.creatorNameColor;
            }

            if (noteJObject.TryGetValue("isPicked", out JToken valueIsPicked))
            {
                localNoteProperties.isPicked = valueIsPicked.ToObject<bool>();
                note.note.isPicked = localNoteProperties.isPicked;
            }

            if (noteJObject.TryGetValue("isAnonymous", out JToken valueIsAnonymous))
            {
                localNoteProperties.isAnonymous = valueIsAnonymous.ToObject<bool>();
                note.note.isAnonymous = localNoteProperties.isAnonymous;
            }

            // The reaction list is replaced in the working properties only; neither the object nor
            // the NoteGestion copy is touched.
            if (noteJObject.TryGetValue("reactionListWrapper", out JToken reactionListWrapperValue))
            {
                localNoteProperties.reactionListWrapper =
                    JsonUtility.FromJson<ReactionWrapper>(reactionListWrapperValue.ToString());
                return;
            }
            #endregion
        }
        #endregion
        #region received update
        else
        {
            // Requires receivedNoteToUpdate to have been found by CheckIfNoteExists for this note.
            var note = receivedNoteToUpdate.GetComponent<NoteGestion>();
            TMPDistribution(receivedNoteToUpdate);
            if (noteJObject.TryGetValue("id", out JToken valueId))
            {
                receivedNoteProperties.id = valueId.ToString();
                note.note.id = receivedNoteProperties.id;
            }

            if (noteJObject.TryGetValue("position", out JToken valuePosition))
            {
                receivedNoteProperties.position = new Vector3(valuePosition.Value<float>("x"),
                    valuePosition.Value<float>("y"), valuePosition.Value<float>("z"));
                receivedNoteToUpdate.transform.localPosition = receivedNoteProperties.position;
                note.note.position = receivedNoteProperties.position;
            }

            if (noteJObject.TryGetValue("color", out JToken valueColor))
            {
                receivedNoteProperties.color = valueColor.ToString();
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().color =
                    colorConverter.StringToColor(receivedNoteProperties.color);
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().material.color =
                    colorConverter.StringToColor(receivedNoteProperties.color);
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().material
                    .SetColor(EmissionColor, colorConverter.StringToColor(receivedNoteProperties.color));
                note.note.color = receivedNoteProperties.color;
            }

            if (noteJObject.TryGetValue("text", out JToken valueText))
            {
                receivedNoteProperties.text = valueText.ToString();
                noteText.text = receivedNoteProperties.text;
                note.note.text = receivedNoteProperties.text;
            }

            if (noteJObject.TryGetValue("textColor", out JToken valueTextColor))
            {
                receivedNoteProperties.textColor = valueTextColor.ToString();
                noteText.color = colorConverter.StringToColor(receivedNoteProperties.textColor);
                note.note.textColor = receivedNoteProperties.textColor;
            }

            if (noteJObject.TryGetValue("creatorNameColor", out JToken valueCreatorNameColor))
            {
                receivedNoteProperties.creatorNameColor = valueCreatorNameColor.ToString();
                noteName.color = colorConverter.StringToColor(receivedNoteProperties.creatorNameColor);
                note.note.creatorNameColor = receivedNoteProperties.creatorNameColor;
            }

            if (noteJObject.TryGetValue("isPicked", out JToken valueIsPicked))
            {
                receivedNoteProperties.isPicked = valueIsPicked.ToObject<bool>();
                note.note.isPicked = receivedNoteProperties.isPicked;
            }

            if (noteJObject.TryGetValue("isAnonymous", out JToken valueIsAnonymous))
            {
                receivedNoteProperties.isAnonymous = valueIsAnonymous.ToObject<bool>();
                note.note.isAnonymous = receivedNoteProperties.isAnonymous;
            }

            // Shape changes also rearrange the texts through ChangeNoteShape, and the index must
            // be valid for noteShapes.
            if (noteJObject.TryGetValue("shapeIndex", out JToken valueShapeIndex))
            {
                receivedNoteProperties.shapeIndex = valueShapeIndex.ToObject<int>();
                ChangeNoteShape(receivedNoteToUpdate, receivedNoteProperties.shapeIndex);
                note.note.shapeIndex = receivedNoteProperties.shapeIndex;
            }
            
            // After applying the keys, the received branch refreshes the list entry and any open
            // view of this note.
            noteViewManager.UpdateNoteInList(note.note);
            noteViewManager.UpdateNoteInViewOpen(note.note);
        }
        #endregion
    }

    #endregion

    /// <summary>
    /// Set the properties of the note that the host is sending to update or create a note
    /// </summary>
    /// <param name="noteProperties"> properties that has been modify </param>
    /// <param name="receiveNote"> check who send the note to update, us or someone else ?</param>
    public void SetNewNoteProperties(NewNoteProperties noteProperties, bool receiveNote)
    {
        // A received note is stored as given, while a local one first gets an empty reaction list
        // in place of any it carried.
        if (receiveNote)
        {
            receivedNoteProperties = noteProperties;
        }
        else
        {
            noteProperties.reactionListWrapper = new ReactionWrapper
            {
                reactionList = new List<ReactionProperties>()
            };
            localNoteProperties = noteProperties;
        }
    }

    /// <summary>
    /// Set note to update and take his note properties from the NoteGestion
    /// </summary>
    /// <param name="note"> the notes that will be modified</param>
    public void SetUpdateNote(GameObject note, NoteGestion noteGestion)
    {
        // The edit slot gets a field-by-field copy, so changes to localNoteProperties stay off the
        // note's own NoteGestion properties until UpdateNote assigns them back.
        localNoteToUpdate = note;
        localNoteProperties = GetNewNoteProperties(noteGestion.note);
    }


    /// <summary>
    /// Reset all the variable that are important for creating note and do some comparison  
    /// </summary>
    public void ResetNote(bool receiveNote)
    {
        // The received branch clears only its own slot and target; the change flags belong to the
        // local slot and are reset only in the other branch.
        if (receiveNote)
        {
            receivedNoteProperties = new NewNoteProperties();
            receivedNoteToUpdate = null;
        }
        else
        {
            localNoteProperties = new NewNoteProperties();
            localNoteToUpdate = null;
            textChanged = false;
            colorChanged = false;
            shapeChanged = false;
            positionChanged = false;
            isAnonymeChanged = false;
        }
    }

    #region Websocket method

    /// <summary>
    /// Wraps the action name and the already serialized properties string in a DataEmit, serializes
    /// it with JsonUtility and passes the result to ws.
    /// </summary>
    public void SendNote(string action, string properties)
    {
        var note = new DataEmit
        {
            action = action,
            properties = properties
        };
        ws.SendData(JsonUtility.ToJson(note));
    }

    #endregion

    private void ChangeNoteShape(GameObject note, int shapeIndex)
    {
        // The shape sprite is applied to the note and to its first and fourth children, so all
        // three must have a SpriteRenderer.
        note.GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        var noteEmission = note.transform.GetChild(0);
        noteEmission.GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        var reaction = note.transform.GetChild(3);
        reaction.GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        // The third child holds the note text and the second the creator name; both must have a
        // RectTransform and a TextMeshPro.
        Transform noteTextTransform = note.transform.GetChild(2);
        Transform nameTextTransform = note.transform.GetChild(1);

        // Each shape places and sizes the two text boxes to fit its outline; TextMeshPro margins
        // are left, top, right and bottom, and an index without a case keeps the previous layout.
        switch (shapeIndex)
        {
            case 0:
                noteTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, -1);
                noteTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 1);
                nameTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, -0.4f, -1);
                nameTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.2f);
                noteTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0, 0, 0, 0.2f);
                nameTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0, 0, 0, 0f);
                break;
            case 1:
                noteTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.1f, -1);
                noteTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.8f);
                nameTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(-0.351f, 0.4f, -1);
                nameTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.2f);
                noteTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0.1627434f, 0.1749238f, 0.1664369f, 0.103412f);
                nameTextTransform.GetComponent<TextMeshPro>().margin =
                    new Vector4(0.3662098f, 0.01917809f, 0.2766615f, 0.05545372f);
                break;
            case 2:
                noteTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.02794999f, -1);
                noteTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.9441f);
                nameTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0.565f, 0.371f, -1);
                nameTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.1429f);
                noteTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0.09936422f, 0.1465623f, 0.01490515f, 0f);
                nameTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(-0.01242065f, 0f, -0.01242065f, 0f);
                break;
            case 3:
                noteTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.02794999f, -1);
                noteTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.9441f);
                nameTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.208f, -1);
                nameTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.1429f);
                noteTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0.08976626f, 0.3529186f, 0.08688992f, -0.09118074f);
                nameTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0.2119315f, 0f, 0.2050605f, 0f);
                break;
            case 4:
                noteTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.02794999f, -1);
                noteTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.9441f);
                nameTextTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.42855f, -1);
                nameTextTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.1429f);
                noteTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0.08976626f, 0.140389f, 0.08688992f, 0.2643237f);
                nameTextTransform.GetComponent<TextMeshPro>().margin = new Vector4(0.2119315f, 0f, 0.2050605f, 0f);
                break;
        }
    }

    /// <summary>
    /// Set the properties from the note that is selected
    /// </summary>
    /// <param name="propertiesToSet"> the notes that has been selected</param>
    /// <returns></returns>
    public NewNoteProperties GetNewNoteProperties(NewNoteProperties propertiesToSet)
    {
        // Copies each listed field into a new instance, so later assignments to the returned
        // object's fields do not reach the passed one.
        var noteProperties = new NewNoteProperties
        {
            id = propertiesToSet.id,
            position = propertiesToSet.position,
            color = propertiesToSet.color,
            text = propertiesToSet.text,
            textColor = propertiesToSet.textColor,
            creatorName = propertiesToSet.creatorName,
            creatorNameColor = propertiesToSet.creatorNameColor,
            shapeIndex = propertiesToSet.shapeIndex,
            isPicked = propertiesToSet.isPicked,
            isAnonymous = propertiesToSet.isAnonymous,
            isVisible = propertiesToSet.isVisible,
            reactionListWrapper = propertiesToSet.reactionListWrapper,
            parentId = propertiesToSet.parentId
        };
        return noteProperties;
    }

    /// <summary>
    /// Set the value of the variable noteName and noteText to the corresponding TMP in the note prefabs
    /// </summary>
    /// <param name="instance"></param>
    public void TMPDistribution(GameObject instance)
    {
        // Looks through every TextMeshPro child by object name; if "NameTMP" or "NoteTMP" is
        // missing, that handle keeps pointing at whatever it pointed to before.
        listTextNote = instance.GetComponentsInChildren<TextMeshPro>();
        foreach (var tmp in listTextNote)
        {
            if (tmp.gameObject.name == "NameTMP")
            {
                noteName = tmp;
            }
            else if (tmp.gameObject.name == "NoteTMP")
            {
                noteText = tmp;
            }
        }
    }

    /// <summary>
    /// Moves a note or section under the section with the given id, if one exists in the scene.
    /// </summary>
    public void CheckIfParentExists(GameObject children, string parentID, bool childrenIsNote)
    {
        // Searches all SectionObject instances in the scene in no set order and takes the first
        // whose id matches.
        SectionObject section = FindObjectsByType<SectionObject>(FindObjectsSortMode.None).FirstOrDefault(
            item => item.sectionProperties.id == parentID);
        if (!section)
            return;
        // Runs only when the child is not already under this section, so repeated calls do not add
        // it to the section's lists twice.
        if (children.transform.parent != section.notesParentInSection)
        {
            children.transform.SetParent(section.notesParentInSection);
            // An object named "Section(Clone)" is positioned from its section properties and
            // anything else from its note properties, as local coordinates inside the section.
            children.transform.localPosition = (children.name == "Section(Clone)"
                ? children.GetComponent<SectionObject>().sectionProperties.position
                : children.GetComponent<NoteGestion>().note.position);
            // The section lists what it holds, as when a child is added while the board is open.
            section.sectionProperties.childrenInformation.iDList.Add(SectionObject.ChildId(children));
            // Appended right after the id, so positionList stays index-aligned with iDList.
            section.sectionProperties.childrenInformation.positionList.Add(children.transform.localPosition);
        }
    }
}
