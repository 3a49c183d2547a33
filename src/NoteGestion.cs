/*
 * Links a note's properties to its UI entry. A click asks the NoteViewManager to show options for
 * that entry, so SetNoteViewManager must run before ClickObject.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NoteGestion : MonoBehaviour
{
    public NewNoteProperties note;
    public UiNotesObject uiNotesObject;
    private NoteViewManager noteViewManager;

    public void SetNoteViewManager(NoteViewManager noteViewManager)
    {
        this.noteViewManager = noteViewManager;
    }

    public void ClickObject()
    {
        noteViewManager.ShowOptions(uiNotesObject);
    }
}
