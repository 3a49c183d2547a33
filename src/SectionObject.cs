using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// A section on the board: its properties, its collider, and the container its notes and nested
/// sections move into.
/// </summary>
public class SectionObject : MonoBehaviour
{
    public SectionProperties sectionProperties = new SectionProperties();
    public BoxCollider2D sectionCollider;
    public Transform notesParentInSection;
    public Transform actualSectionParent;
    public List<GameObject> tempChildrensToAdd = new List<GameObject>();
    public List<GameObject> tempChildrensToRemove = new List<GameObject>();

    /// <summary>
    /// Moves the queued children in and out of the section. For a change made here (false) the
    /// notes over the section come in and the leaving ones go out, their ids, positions and
    /// parent ids are recorded and sent; for a received change (true) the caller recorded the
    /// children that came in, and those that left are taken out of the lists here.
    /// </summary>
    public void CheckAddOrRemoveObject(bool received)
    {
        NewNoteSystemManager notes = FindFirstObjectByType<NewNoteSystemManager>();
        if (!received)
        {
            foreach (NoteMovement note in FindObjectsByType<NoteMovement>(FindObjectsSortMode.None))
            {
                if (note.actualSectionObject != this) continue;
                bool inside = note.transform.parent == notesParentInSection;
                if (note.noteLeavingSection && inside && !tempChildrensToRemove.Contains(note.gameObject)) tempChildrensToRemove.Add(note.gameObject);
                else if (!note.noteLeavingSection && !inside && !tempChildrensToAdd.Contains(note.gameObject)) tempChildrensToAdd.Add(note.gameObject);
            }
        }
        bool changed = false;
        foreach (GameObject child in tempChildrensToAdd)
        {
            if (!child) continue;
            child.transform.SetParent(notesParentInSection);
            if (received) continue;
            sectionProperties.childrenInformation.iDList.Add(ChildId(child));
            sectionProperties.childrenInformation.positionList.Add(child.transform.localPosition);
            SetParentId(child, sectionProperties.id, notes);
            changed = true;
        }
        foreach (GameObject child in tempChildrensToRemove)
        {
            if (!child) continue;
            SectionObject childSection = child.GetComponent<SectionObject>();
            child.transform.SetParent(childSection ? childSection.actualSectionParent : notes.notesParent.transform);
            int index = sectionProperties.childrenInformation.iDList.IndexOf(ChildId(child));
            if (index >= 0)
            {
                sectionProperties.childrenInformation.iDList.RemoveAt(index);
                sectionProperties.childrenInformation.positionList.RemoveAt(index);
            }
            if (received) continue;
            SetParentId(child, string.Empty, notes);
            changed = true;
        }
        tempChildrensToAdd.Clear();
        tempChildrensToRemove.Clear();
        if (changed)
        {
            notes.sectionManager.SendUpdatedSection(sectionProperties, false, false, false, false, true, false, false);
        }
    }

    /// <summary>
    /// A click on the section opens its settings.
    /// </summary>
    private void OnMouseUp()
    {
        FindFirstObjectByType<SectionPanel>().ShowSettings(gameObject);
    }

    public static string ChildId(GameObject child)
    {
        SectionObject section = child.GetComponent<SectionObject>();
        return section ? section.sectionProperties.id : child.GetComponent<NoteGestion>().note.id;
    }

    /// <summary>
    /// A note keeps the section it is in, so a late joiner gets it in place.
    /// </summary>
    private static void SetParentId(GameObject child, string parentId, NewNoteSystemManager notes)
    {
        NoteMovement movement = child.GetComponent<NoteMovement>();
        if (!movement) return;
        movement.noteInSection = parentId != string.Empty;
        child.GetComponent<NoteGestion>().note.parentId = parentId;
        notes.SendNote("update note", new JObject { ["id"] = ChildId(child), ["parentId"] = parentId }.ToString());
    }
}
