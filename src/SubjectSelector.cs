using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubjectSelector : MonoBehaviour
{
    private GameManager gameManager;

    public VoteManager_Data voteManagerData;

    public GameObject selectSubjectBorder;

    public bool isSelectionSubject;

    private FlexibleAnimationController animationController;

    [Header("Buttons")]
    public Button validateBtn;

    private List<NoteGestion> noteSelected = new List<NoteGestion>();

    /// <summary>
    /// The animation controller is taken from the border object, so ToggleSelectSubject needs Start
    /// to have run first.
    /// </summary>
    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        animationController = selectSubjectBorder.GetComponent<FlexibleAnimationController>();
    }

    /// <summary>
    /// Toggles the subject selection mode on or off.
    /// When activated, all notes are highlighted to indicate that they can be selected.
    /// When deactivated, the borders of all notes are hidden and any selected notes are unselected.
    /// </summary>
    public void ToggleSelectSubject(bool state)
    {
        this.isSelectionSubject = state;

        this.animationController.SetAnimationState(state);

        if (state)
        {
            // Validation stays disabled until at least one note is added.
            this.validateBtn.interactable = false;
        }
        else
        {
            // Remove alpha all notes border and select subject mode
            foreach (var selectedNote in this.noteSelected)
            {
                NoteMovement noteMovement = selectedNote.GetComponent<NoteMovement>();
                noteMovement.SetSelectSubject(false);
                noteMovement.SetAlphaBorder(0);
            }

            // The list is cleared after restoring each note's border, so a later selection starts
            // empty.
            this.noteSelected.Clear();
        }
    }

    /// <summary>
    /// Adds a note to the list of selected notes when it is selected.
    /// </summary>
    /// <param name="note">The note that has been selected.</param>
    public void AddNoteSelected(NoteGestion note)
    {
        this.noteSelected.Add(note);
        // The validate button stays enabled only while at least one note is selected.
        this.validateBtn.interactable = true;
    }

    /// <summary>
    /// Removes a note from the list of selected notes when it is unselected.
    /// </summary>
    /// <param name="note">The note that has been unselected.</param>
    public void RemoveNoteSelected(NoteGestion note)
    {
        // Removing a note that is not in the list changes nothing; the button is disabled only
        // when the list is empty.
        this.noteSelected.Remove(note);
        if (this.noteSelected.Count == 0)
        {
            this.validateBtn.interactable = false;
        }
    }

    /// <summary>
    /// Updates the selected subjects based on the notes currently selected in the subject selection process.
    /// </summary>
    public void SetSubjectsFromSelection()
    {
        List<Subject> listSubjects = new List<Subject>();
        // Subject ids follow selection order from 0, so for example three picked notes give ids 0,
        // 1 and 2.
        int index = 0;
        foreach (var selectedNote in this.noteSelected)
        {
            Subject newSubject = new Subject();
            newSubject.id = index;
            newSubject.name = selectedNote.note.text;
            listSubjects.Add(newSubject);

            index++;
        }

        this.voteManagerData.SetSubject(listSubjects);
    }
}
