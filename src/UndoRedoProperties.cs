/*
 * Serializable record of one undoable action: its name, object and note properties.
 */
using UnityEngine;

[System.Serializable]
public class UndoRedoProperties
{
    public string action;
    public GameObject gameObject;

    public NewNoteProperties noteProperties;
}
