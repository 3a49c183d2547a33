/*
 * Moves all multi-selected notes together. ClickOnSelection must run first to record the pointer's
 * world point. Each MooveSelection then shifts every note flagged noteMultiSelected by the
 * pointer's movement since the previous call. UpOnSelection marks those notes as finished.
 */
using UnityEngine;

/// <summary>
/// Drags every multi-selected note together, by the pointer's movement since the press.
/// </summary>
public class MultipleNoteMovementManager : MonoBehaviour
{
    private Vector3 lastPointer;

    public void ClickOnSelection()
    {
        lastPointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    public void MooveSelection()
    {
        Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 delta = pointer - lastPointer;
        // Zeroing z keeps each note at its own depth, so only x and y follow the pointer.
        delta.z = 0;
        foreach (NoteMovement note in FindObjectsByType<NoteMovement>(FindObjectsSortMode.None))
        {
            if (note.noteMultiSelected)
            {
                note.transform.position += delta;
            }
        }
        lastPointer = pointer;
    }

    public void UpOnSelection()
    {
        foreach (NoteMovement note in FindObjectsByType<NoteMovement>(FindObjectsSortMode.None))
        {
            if (note.noteMultiSelected)
            {
                note.endMultiSelected = true;
            }
        }
    }
}
