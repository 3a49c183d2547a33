/*
 * Component holding a serializable group record: parent position and the ids of its notes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MultipleNoteParentProperties
{
    public Vector3 parentPos;
    public List<string> notesId;
}

public class MultipleNoteGestion : MonoBehaviour
{
    public MultipleNoteParentProperties parentProperties;
}
