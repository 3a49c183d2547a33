using UnityEngine;

/// <summary>
/// The organiser's approval panel for an anonymous note.
/// </summary>
public class AnonymousManager : MonoBehaviour
{
    public NewNoteProperties actualNoteInPanel;

    public void ClosePanel()
    {
        actualNoteInPanel = null;
        gameObject.SetActive(false);
    }
}
