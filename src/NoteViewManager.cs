/*
 * Keeps a UI list of notes, with note data in noteViewNotesList and one instance per note id in
 * createdNotesDict. UpdateNoteViewState refreshes existing instances or creates new ones from the
 * prefab. UpdateNoteInList swaps data entries, and RemoveNoteInList destroys the instance and
 * drops the data. Clicks and, on desktop, hovers on an entry route to NoteViewOptions.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class NoteViewManager : MonoBehaviour
{
    [SerializeField] private GameObject noteViewPrefab;
    [SerializeField] private Transform noteViewsParent;
    [SerializeField] private ColorConverter colorConverter;

    [SerializeField] private NoteViewOptions noteViewOptions;

    [SerializeField] private FlexibleAnimationController flexibleAnimationController;

    [SerializeField] private NewNoteSystemManager noteSystemManager;

    public List<NewNoteProperties> noteViewNotesList = new();
    private Dictionary<string, Transform> createdNotesDict = new();

    public void UpdateNoteViewState()
    {
        // Does nothing while the animation controller reports false.
        if (!flexibleAnimationController.GetAnimationState())
            return;

        foreach (var noteView in noteViewNotesList)
        {
            // An id that already has an instance is refreshed in place; only unseen ids get a new
            // prefab instance.
            if (!UpdateNoteInViewOpen(noteView))
            {
                // Instantiate the prefab and modify it based on noteView
                GameObject instance = Instantiate(noteViewPrefab, noteViewsParent);

                NoteGestion noteGestion = instance.GetComponent<NoteGestion>();
                UiNotesObject uiNotesObject = instance.GetComponent<UiNotesObject>();
                noteGestion.note = noteView;
                noteGestion.SetNoteViewManager(this);
                noteGestion.uiNotesObject = uiNotesObject;

                EventTrigger eventTrigger = instance.GetComponent<EventTrigger>();

                #region Fix ui note on PC
                // On desktop, hovering an entry also calls EnableOptions. That call toggles, so
                // hovering the same entry again closes the menu.
                if (noteSystemManager.gameManager.plateforme == "Desktop")
                {
                    EventTrigger.Entry entry = new()
                    {
                        eventID = EventTriggerType.PointerEnter
                    };
                    entry.callback.AddListener((data) => { noteViewOptions.EnableOptions(uiNotesObject); });
                    eventTrigger.triggers.Add(entry);
                }
                #endregion

                // Registering the id makes later calls refresh this instance instead of creating a
                // duplicate.
                createdNotesDict[noteView.id] = instance.transform;
                uiNotesObject.noteShape.sprite = noteSystemManager.noteShapes[noteView.shapeIndex];
                uiNotesObject.noteShape.color = colorConverter.StringToColor(noteView.color);
                uiNotesObject.noteTMP.text = noteView.text;
                uiNotesObject.creatorNameTMP.text = noteView.creatorName;
                uiNotesObject.baseNoteId = noteView.id;
                // The entry is the user's own when the id's prefix before '#' equals the member
                // id.
                uiNotesObject.isMine = noteSystemManager.gameManager.idMember == noteView.id.Split("#")[0];
                uiNotesObject.isVisible = noteView.isVisible;
            }
        }
    }

    /// <summary>
    /// Replaces every entry with the same id by the passed object; an id not in the list is not
    /// added.
    /// </summary>
    public void UpdateNoteInList(NewNoteProperties noteView)
    {
        for (int i = 0; i < noteViewNotesList.Count; i++)
        {
            if (noteViewNotesList[i].id == noteView.id)
            {
                noteViewNotesList[i] = noteView;
            }
        }
    }

    /// <summary>
    /// Returns whether an instance exists for the id and, if so, refreshes its visuals and height.
    /// The isMine and isVisible flags are left unchanged.
    /// </summary>
    public bool UpdateNoteInViewOpen(NewNoteProperties noteView)
    {
        if (createdNotesDict.TryGetValue(noteView.id, out var noteTransform))
        {
            UiNotesObject uiNote = noteTransform.GetComponent<UiNotesObject>();
            uiNote.noteShape.sprite = noteSystemManager.noteShapes[noteView.shapeIndex];
            uiNote.noteShape.color = colorConverter.StringToColor(noteView.color);
            uiNote.noteTMP.text = noteView.text;
            uiNote.creatorNameTMP.text = noteView.creatorName;
            uiNote.noteResize.ResizeNote();
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the note from the list by id, whichever instance of its properties is passed.
    /// </summary>
    public void RemoveNoteInList(NewNoteProperties noteView)
    {
        // The instance is destroyed only if one exists, but matching data entries are removed
        // either way.
        if (createdNotesDict.TryGetValue(noteView.id, out var noteTransform))
        {
            createdNotesDict.Remove(noteView.id);
            Destroy(noteTransform.gameObject);
        }

        noteViewNotesList.RemoveAll(note => note.id == noteView.id);
    }

    public void ShowOptions(UiNotesObject noteObject)
    {
        noteViewOptions.EnableOptions(noteObject);
    }
}
