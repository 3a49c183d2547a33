/*
 * Drags a world-space note with the mouse and works out the user's rights from ownership and role.
 * It stacks overlapping notes by lowering their Z and tracks which section the note enters or
 * leaves. A press checks rights, opens the shared NotePanel settings and registers the note with
 * NewNoteSystemManager for update. Each drag frame sends "update note" while the note differs from
 * its stored position, and the release settles Z, updates the section's child data and sends
 * "release note". The trigger callbacks fill collidingObjects and the two section fields, which
 * the release then reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// Handles note movement and interactions, like moving with mouse, manipulating Z position, updating panels and checking for collisions with other notes or sections.

// This class resides on the note prefab.
public class NoteMovement : MonoBehaviour
{
    // Pre-Initialized variables.
    public GameManager gameManager;
    /// <summary>
    /// Main camera, used to turn the mouse position into world coordinates.
    /// </summary>
    private Camera cam;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject mask;
    public Transform settingsAnchor;
    private NotePanel notePanel;
    public SpriteRenderer noteBorder;

    // Variables that are not pre-initialized.
    private GameObject modifyNotePanel;
    private UnityEngine.UI.Image colorModifyCanvas;
    private TMP_InputField modifyPanelText;
    /// <summary>
    /// Offset from the note to the cursor's world point at press time, so the note keeps its grip
    /// point instead of snapping its centre to the cursor.
    /// </summary>
    private Vector2 difference = Vector2.zero;
    private NoteGestion noteGestion;
    private ColorConverter colorConverter;
    private NewNoteSystemManager newNoteSystemManager;
    private MultipleNoteMovementManager multipleNoteMovementManager;
    private SubjectSelector subjectSelector;
    /// <summary>
    /// Section the note currently counts as inside; set by OnTriggerEnter2D.
    /// </summary>
    public SectionObject actualSectionObject;
    /// <summary>
    /// Section whose membership must be rechecked on release; cleared after that check.
    /// </summary>
    public SectionObject switchingSectionObject;
    private CameraController cameraController;
    /// <summary>
    /// Adds up deltaTime over drag frames; on release, under 0.1 s counts as a click for subject
    /// voting.
    /// </summary>
    private float clickDuration = 0;
    /// <summary>
    /// Z the note is pinned to while dragged; lowered just below overlapping notes by
    /// CheckObjectWithMinZAxis.
    /// </summary>
    public float actualZAxis = 0;
    /// <summary>
    /// True while at least one other note overlaps; cleared when collidingObjects empties.
    /// </summary>
    private bool onAnotherNote = false;
    /// <summary>
    /// Other notes currently overlapping this one, matched by object name on trigger enter and
    /// exit.
    /// </summary>
    [SerializeField] private List<GameObject> collidingObjects;
    public bool noteIsMine;
    public bool canMove;
    public bool canUpdate;
    public bool canDelete;
    public bool canVote;
    /// <summary>
    /// True for the first second after Awake (see WaitForNoteCreation), so a newly spawned note
    /// restacks on overlap even though it is not picked.
    /// </summary>
    public bool noteJustCreated;
    public bool endMultiSelected;
    public bool noteMultiSelected;

    public bool noteInSection;
    public bool noteLeavingSection;

    private bool isSelectedSubject = false;

    /// <summary>
    /// Set when a press starts over UI, so the matching drag and release are ignored.
    /// </summary>
    private bool isOnUi = false;

    /// <summary>
    /// Looks up the scene's managers by type and expects each one to exist. PanelInformation in
    /// particular is dereferenced at once.
    /// </summary>
    void Awake()
    {
        cam = Camera.main;

        noteJustCreated = true;
        noteMultiSelected = false;

        notePanel = FindObjectOfType<NotePanel>();
        collidingObjects = new List<GameObject>();
        
        gameManager = FindObjectOfType<GameManager>();
        colorConverter = FindObjectOfType<ColorConverter>();
        noteGestion = this.gameObject.GetComponent<NoteGestion>();
        newNoteSystemManager = FindObjectOfType<NewNoteSystemManager>();
        modifyNotePanel = FindObjectOfType<PanelInformation>().panelModifierNote;

        multipleNoteMovementManager = FindObjectOfType<MultipleNoteMovementManager>();
        subjectSelector = FindObjectOfType<SubjectSelector>();
        cameraController = FindObjectOfType<CameraController>();
        StartCoroutine(WaitForNoteCreation());
    }

    /// <summary>
    /// Recomputes noteIsMine and the four rights from scratch. A note flagged as picked gets none.
    /// The owner, when the camera allows interaction, always gets update, move and delete. A
    /// non-owner counts as "mine" only if the role grants modification, move or delete. The role
    /// flags are then added on top. Example: a non-owner whose role grants only vote returns with
    /// every right false.
    /// </summary>
    private void CheckIfNoteIsMine()
    {
        canUpdate = canMove = canDelete = canVote = false;
        if (noteGestion.note.isPicked)
        {
            noteIsMine = false;
            return;
        }

        // The creator's member id is the part of the note id before the first '#'; an id without
        // '#' is compared whole.
        string[] splitted = noteGestion.note.id.Split("#");
        // is owner ?
        if (gameManager.idMember == splitted[0] && cameraController.GetCanInteract())
        {
            noteIsMine = true;
            // The creator may modify, move and delete the note whatever the role.
            canUpdate = canMove = canDelete = true;
        }
        // project role ?
        else if (gameManager.userRole != null && (gameManager.userRole.modification
                || gameManager.userRole.move
                || gameManager.userRole.delete))
        {
            noteIsMine = true;
        }
        else
        {
            noteIsMine = false;
            return;
        }

        // UPDATE CAN UPDATE/MOVE/DELETE/VOTE
        if (gameManager.userRole != null)
        {
            if (gameManager.userRole.modification)
            {
                canUpdate = true;
            }
            if (gameManager.userRole.move)
            {
                canMove = true;
            }
            if (gameManager.userRole.delete)
            {
                canDelete = true;
            }
            if (gameManager.userRole.vote)
            {
                canVote = true;
            }
        }
    }

    //Mouse functions
    private void OnMouseDown()
    {
        #region UI Raycast Detection
        // A press over UI only sets the flag and skips all note handling.
        if (cameraController.raycasterCheck.IsPointerOverAnyUI(Input.mousePosition))
        {
            isOnUi = true;
            return;
        }
        #endregion


        // Rights are re-evaluated on every press, since role, ownership or the picked flag may
        // have changed.
        CheckIfNoteIsMine();
        if (!noteMultiSelected)
        {
            if (!cameraController.GetCanInteract())
            {
                return;
            }
            // Points the shared settings panel at this note and anchor; opening it hides the
            // section settings, so only one settings panel shows.
            notePanel.actualNote = this.gameObject;
            notePanel.WorldAnchor = settingsAnchor;
            if (!notePanel.noteSettings.activeSelf)
            {
                notePanel.noteSettings.SetActive(true);
                newNoteSystemManager.sectionManager.sectionPanel.sectionSettings.gameObject.SetActive(false);
            }
            notePanel.UpdatePositionPanel();
            newNoteSystemManager.noteReaction = GetComponentInChildren<NoteReaction>();
            // A note the user may not move only gets the settings panel with the user's rights and
            // returns before any drag setup.
            if (noteIsMine && canMove)
            {
                // Both branches give the settings panel the same rights, but only a movable note
                // goes on to the drag setup below.
                notePanel.noteSettings.GetComponent<SettingsObject>().UpdateObjectState(canUpdate, canDelete);
            }
            else
            {
                notePanel.noteSettings.GetComponent<SettingsObject>().UpdateObjectState(canUpdate, canDelete);
                return;
            }
            // Camera panning is stopped here and turned back on in OnMouseUp.
            cameraController.SetCanMove(false);
            // Clears the manager's current note before marking this one as the note being updated.
            newNoteSystemManager.ResetNote(false);
            newNoteSystemManager.SetUpdateNote(gameObject, noteGestion);
            difference = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition) - (Vector2)transform.localPosition;
            // Restacks the note above any notes it already overlaps when it is picked up.
            CheckObjectWithMinZAxis();
        }
        else
        {
            multipleNoteMovementManager.ClickOnSelection();
        }
    }

    private void OnMouseDrag()
    {
        if (isOnUi)
        {
            return;
        }

        if (!noteMultiSelected)
        {
            if (!noteIsMine || !canMove || !cameraController.GetCanInteract())
            {
                return;
            }

            // Casting to Vector2 drops Z, so the next line puts actualZAxis back. X and y are
            // rounded to two decimals, for example 1.23456 becomes 1.23.
            transform.localPosition = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition) - difference;
            transform.localPosition = new Vector3((float)Math.Round(transform.localPosition.x, 2), (float)Math.Round(transform.localPosition.y, 2), actualZAxis);
            clickDuration += Time.deltaTime;
            gameManager.cursorManager.SetCursor(4);
            // Within 100 pixels of any screen edge, the camera follows the dragged note.
            if (Input.mousePosition.x > Screen.width - 100 || Input.mousePosition.x < 100 || Input.mousePosition.y > Screen.height - 100 || Input.mousePosition.y < 100)
            {
                cameraController.MoveCamWithObject();
            }

            // condition si la note a bougée
            if (Math.Abs(Math.Round(transform.localPosition.x, 1) - Math.Round(noteGestion.note.position.x, 1)) > 0.1f ||
                Math.Abs(Math.Round(transform.localPosition.y, 1) - Math.Round(noteGestion.note.position.y, 1)) > 0.1f ||
                !Mathf.Approximately(transform.localPosition.z, noteGestion.note.position.z))
            {
                // Marks the note as held. SetNewZPosition and the section exit logic use this
                // flag, and OnMouseUp clears it.
                noteGestion.note.isPicked = true;
                notePanel.UpdatePositionPanel();
                noteGestion.note.position = transform.localPosition;
                newNoteSystemManager.NewPosition(transform.localPosition,true);
                string note = newNoteSystemManager.UpdateNote();
                newNoteSystemManager.SendNote("update note",note);
            }
        }
        else
        {
            multipleNoteMovementManager.MooveSelection();
        }
    }

    private void OnMouseUp()
    {
        // Ends a press that began over UI without touching the note.
        if (isOnUi)
        {
            isOnUi = false;
            return;
        }
        if (!noteMultiSelected)
        {
            // In subject-selection mode, a short click by a user with the vote right toggles
            // selection. A selected note's border goes to alpha 0.5 and a deselected one to 0.
            if (subjectSelector.isSelectionSubject && clickDuration<0.1f && canVote)
            {
                isSelectedSubject = !isSelectedSubject;
                if (isSelectedSubject)
                {
                    SetAlphaBorder(0.5f);
                    subjectSelector.AddNoteSelected(noteGestion);
                }
                else
                {
                    SetAlphaBorder(0);
                    subjectSelector.RemoveNoteSelected(noteGestion);
                }
                return;
            }

            if (!noteIsMine || !canMove || !cameraController.GetCanInteract())
            {
                return;
            }
            cameraController.SetCanMove(true);
            // Dropped on empty space and outside any section, the note returns to Z 0; otherwise
            // it is restacked against what it overlaps.
            if (!onAnotherNote && !actualSectionObject)
            {
                Debug.Log("up in mouse");
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
                actualZAxis = 0;
            }
            else
            {
                CheckObjectWithMinZAxis();
            }

            endMultiSelected = false;
            if (!noteIsMine)
            {
                return;
            }
            noteGestion.note.isPicked = false;
            newNoteSystemManager.localNoteProperties.isPicked = false;
            // Writes the new local position into the section's child data at the index of this
            // note's id. The id must be in iDList, since IndexOf gives -1 otherwise.
            if (noteInSection && actualSectionObject)
            {
                int indexOfChildren = actualSectionObject.sectionProperties.childrenInformation.iDList.IndexOf(noteGestion.note.id);
                actualSectionObject.sectionProperties.childrenInformation.positionList[indexOfChildren] = transform.localPosition;
            }

            // Lets the current section, and any section it is switching to, recompute their
            // members; the switching reference is then cleared.
            if (actualSectionObject)
            {
                actualSectionObject.CheckAddOrRemoveObject(false);
            }
            if (switchingSectionObject)
            {
                switchingSectionObject.CheckAddOrRemoveObject(false);
                switchingSectionObject = null;
            }

            noteLeavingSection = false;
            // Serializes the manager's note, sends the release, syncs the list view entry and then
            // clears the manager's current note.
            string note = newNoteSystemManager.UpdateNote();
            newNoteSystemManager.SendNote("release note",note);
            newNoteSystemManager.noteViewManager.UpdateNoteInList(newNoteSystemManager.localNoteProperties);
            newNoteSystemManager.ResetNote(false);
            clickDuration = 0;
            Debug.Log("zAxis after release note :" + actualZAxis.ToString());
        }
        else
        {
            multipleNoteMovementManager.UpOnSelection();
        }
    }


    //Collider Functions
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects named like instantiated note clones count as overlapping notes.
        if (other.name == "note(Clone)")
        {
            collidingObjects.Add(other.gameObject);
            SetNewZPosition();
            onAnotherNote = true;
        }
        else if (other.name == "Section(Clone)")
        {
            SectionObject tempCurrentSection = other.gameObject.GetComponent<SectionObject>();
            // The first section entered becomes the current one.
            if (!actualSectionObject)
            {
                actualSectionObject = tempCurrentSection;
                return;
            }
            else if (actualSectionObject != tempCurrentSection && !noteInSection)
            {
                if (actualSectionObject.transform.parent.GetComponentInParent<SectionObject>() != tempCurrentSection)
                {
                    actualSectionObject = tempCurrentSection;
                }
                return;
            }
            else if (actualSectionObject != tempCurrentSection && noteInSection)
            {
                float sizeActualSection = actualSectionObject.sectionProperties.size.x + actualSectionObject.sectionProperties.size.y;
                float sizeNewSection = tempCurrentSection.sectionProperties.size.x + tempCurrentSection.sectionProperties.size.y;
                if (sizeNewSection < sizeActualSection)
                {
                    if (!actualSectionObject.tempChildrensToRemove.Contains(gameObject))
                    {
                        actualSectionObject.tempChildrensToRemove.Add(gameObject);
                    }
                    noteLeavingSection = true;
                }
            }
            // noteLeavingSection may still be true from an earlier exit; in that case the entered
            // section becomes the switching target.
            if (noteLeavingSection)
            {
                Debug.Log("switching set");
                switchingSectionObject = tempCurrentSection;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.name == "note(Clone)")
        {
            // After removal the note restacks, and once nothing overlaps, its held Z goes back to
            // 0.
            collidingObjects.Remove(other.gameObject);
            SetNewZPosition();
            if (collidingObjects.Count == 0)
            {
                onAnotherNote = false;
                actualZAxis = 0;
            }
        }

        // Leaving a nested section while held makes the enclosing section the switching target and
        // queues this note to be added to it. Leaving a top-level section only flags the note as
        // leaving.
        if (other.name == "Section(Clone)" && noteGestion.note.isPicked)
        {
            if (other.transform.parent != newNoteSystemManager.sectionManager.sectionParent.transform)
            {
                switchingSectionObject = other.transform.parent.GetComponentInParent<SectionObject>();
                switchingSectionObject.tempChildrensToAdd.Add(this.gameObject);
            }
            else
            {
                noteLeavingSection = true;
            }
            Debug.Log("Leaving section");
        }
    }

    /// <summary>
    /// Opens the shared modify panel and fills it with this note's text and colors. The panel is
    /// activated before the lookups because GameObject.Find only finds active objects. The found
    /// components are kept for later calls.
    /// </summary>
    public void ModifyPanel()
    {
        modifyNotePanel.SetActive(true);
        if (modifyPanelText == null)
        {
            modifyPanelText = GameObject.Find("ModifierTextNote").GetComponent<TMP_InputField>();
        }
        if (colorModifyCanvas == null)
        {
            colorModifyCanvas = GameObject.Find("ModifierCouleurNoteInfo").GetComponent<UnityEngine.UI.Image>();
        }
        modifyPanelText.text = noteGestion.note.text;
        modifyPanelText.textComponent.color = colorConverter.StringToColor(noteGestion.note.textColor);
        colorModifyCanvas.color = colorConverter.StringToColor(noteGestion.note.color);
        StartCoroutine(WaitForActive());
    }

    /// <summary>
    /// After half a second, turns on the panel's first child if the panel is still open and that
    /// child is off.
    /// </summary>
    private IEnumerator WaitForActive()
    {
        yield return new WaitForSeconds(0.5f);
        if (!modifyNotePanel.transform.GetChild(0).gameObject.activeSelf && modifyNotePanel.activeSelf)
        {
            modifyNotePanel.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    private void SetNewZPosition()
    {
        if (noteGestion.note.isPicked || noteJustCreated)
        {
            CheckObjectWithMinZAxis();
        }
    }

    /// <summary>
    /// The minimum starts at 0, so only overlapping notes below 0 can lower it. If that minimum is
    /// not above the held Z, the note goes 0.0001 below it. Example: neighbours at -0.0002 and 0
    /// with a held Z of 0 give -0.0003. With no overlaps and no section, only the field resets to
    /// 0.
    /// </summary>
    public void CheckObjectWithMinZAxis()
    {
        if (collidingObjects.Count > 0)
        {
            float minZAxis = 0;
            for (int i = 0; i < collidingObjects.Count; i++)
            {
                if (collidingObjects[i].transform.localPosition.z < minZAxis)
                {
                    minZAxis = collidingObjects[i].transform.localPosition.z;
                }
            }
            if (minZAxis <= actualZAxis)
            {
                actualZAxis = minZAxis - 0.0001f;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, actualZAxis);
                noteGestion.note.position = transform.localPosition;
            }
        }
        else if (!actualSectionObject)
        {
            actualZAxis = 0;
        }
    }


    private IEnumerator WaitForNoteCreation()
    {
        yield return new WaitForSeconds(1);
        noteJustCreated = false;
    }

    public void SetSelectSubject(bool state)
    {
        isSelectedSubject = state;
    }

    /// <summary>
    /// Changes only the alpha and keeps the border's RGB.
    /// </summary>
    public void SetAlphaBorder(float alpha)
    {
        noteBorder.color = new Color(noteBorder.color.r, noteBorder.color.g, noteBorder.color.b, alpha);
    }

}
