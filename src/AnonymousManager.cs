using UnityEngine;

/// <summary>
/// The organiser's approval panel for an anonymous note.
/// </summary>
public class AnonymousManager : MonoBehaviour
{
    public NewNoteProperties actualNoteInPanel;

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
}
