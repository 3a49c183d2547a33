using UnityEngine;

/// <summary>
/// Knows where notes live when they are in no section.
/// </summary>
public class MultipleNoteSelectionManager : MonoBehaviour
{
    public GameObject defaultNoteParent;
}
