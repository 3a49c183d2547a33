/*
 * Drives one floating options menu for the list view's note entries. EnableOptions closes the menu
 * when the same entry is chosen again; otherwise it moves the menu to the entry's pin and shows
 * the show/hide option only for the user's own notes. ShowHideNote and ReplaceCameraOnNote act on
 * the last chosen entry, so the menu must be open.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NoteViewOptions : MonoBehaviour
{
    [SerializeField] private GameObject showHideOption;
    [SerializeField] private GameObject goToOption;
    [SerializeField] private TextMeshProUGUI showHideTMP;
    [SerializeField] private List<GameObject> showHideSprites;
    [SerializeField] private NewNoteSystemManager noteSystemManager;
    [SerializeField] private NoteViewManager noteViewManager;
    [SerializeField] private Camera mainCamera;
    private UiNotesObject actualUiNotes = null;

    public void EnableOptions(UiNotesObject uiNote)
    {
        // desactive
        if (uiNote.gameObject == actualUiNotes?.gameObject)
        {
            showHideOption.SetActive(false);
            goToOption.SetActive(false);
            actualUiNotes = null;
        }
        else
        {
            // NOTE UTILISATEUR
            if (uiNote.isMine)
            {
                showHideOption.SetActive(true);
                showHideTMP.text = uiNote.isVisible ? "Hide note" : "Show note";
                showHideSprites[0].SetActive(uiNote.isVisible);
                showHideSprites[1].SetActive(!uiNote.isVisible);
            }
            else
            {
                showHideOption.SetActive(false);
            }
            goToOption.SetActive(true);

            // Moves the menu last among its siblings so it draws above them.
            transform.SetAsLastSibling();

            transform.GetComponent<RectTransform>().position = uiNote.pin.position;
            actualUiNotes = uiNote;
        }
    }

    public void ShowHideNote()
    {
        NewNoteProperties newNoteView = noteViewManager.noteViewNotesList.Find(note => note.id == actualUiNotes.baseNoteId);
        newNoteView.isVisible = !newNoteView.isVisible;
        // The first sprite being active means the note was visible before this toggle, so the note
        // is hidden. This only happens if the note exists in notesDictionary.
        if (showHideSprites[0].activeSelf)
        {
            noteSystemManager.localNoteProperties = newNoteView;
            if(noteSystemManager.notesDictionary.TryGetValue(newNoteView.id, out var note))
            {
                noteSystemManager.localNoteToUpdate = note;
                noteSystemManager.HideNote(false);
            }
        }
        else
        {
            // The note is recreated from its properties, synced in the list, logged and sent to
            // others as JSON.
            noteSystemManager.receivedNoteProperties = newNoteView;
            noteSystemManager.CreateNote(true);
            noteViewManager.UpdateNoteInList(newNoteView);
            UserLogManager.Instance.AddLog("show note " + newNoteView.id);
            noteSystemManager.SendNote("show note", JsonUtility.ToJson(newNoteView));
        }
        // The entry's own flag is toggled separately from the data object and then drives the
        // label and sprites.
        actualUiNotes.isVisible = !actualUiNotes.isVisible;
        showHideTMP.text = actualUiNotes.isVisible ? "Hide note" : "Show note";
        showHideSprites[0].SetActive(actualUiNotes.isVisible);
        showHideSprites[1].SetActive(!actualUiNotes.isVisible);
    }

    public void ReplaceCameraOnNote()
    {
        NewNoteProperties newNoteView = noteViewManager.noteViewNotesList.Find(note => note.id == actualUiNotes.baseNoteId);
        // Moves the camera to the note's x and y and keeps the camera's Z.
        mainCamera.gameObject.transform.position = new Vector3(newNoteView.position.x, newNoteView.position.y, mainCamera.gameObject.transform.position.z);
    }
}
