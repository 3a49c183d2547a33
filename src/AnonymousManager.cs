using UnityEngine;

/// <summary>
/// The organiser's approval panel for an anonymous note: a confirmed note goes on every board as
/// "Anonymous", a refused one is dropped; either way the next waiting note shows.
/// </summary>
public class AnonymousManager : MonoBehaviour
{
    public NewNoteProperties actualNoteInPanel;
    public NewNoteSystemManager newNoteSystemManager;

    /// <summary>
    /// Starts hidden, once the organiser's manager has found the panel's parts.
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(false);
    }

    public void ClosePanel()
    {
        actualNoteInPanel = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The note goes on this board as a received anonymous note does, and to the others as a new note.
    /// </summary>
    public void ConfirmNote()
    {
        NewNoteProperties note = actualNoteInPanel;
        newNoteSystemManager.SetNewNoteProperties(note, true);
        newNoteSystemManager.CreateNote(true);
        newNoteSystemManager.ResetNote(true);
        newNoteSystemManager.SendNote("new note", JsonUtility.ToJson(note));
        NextNote();
    }

    public void RefuseNote()
    {
        NextNote();
    }

    /// <summary>
    /// The handled note leaves the waiting list, and the next one, if any, shows.
    /// </summary>
    private void NextNote()
    {
        NotificationObject notification = FindFirstObjectByType<NotificationObject>();
        notification.waitingAnonymousNote.Remove(actualNoteInPanel);
        ClosePanel();
        if (notification.waitingAnonymousNote.Count > 0)
        {
            notification.ShowAnonymousPanel();
        }
    }
}
