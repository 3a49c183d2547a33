using System.Collections.Generic;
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
    /// Moves the queued children in and out of the section. For a section drawn here (false) the
    /// ids and positions are recorded as well; for a received one (true) the caller did that.
    /// </summary>
    public void CheckAddOrRemoveObject(bool received)
    {
        foreach (GameObject child in tempChildrensToAdd)
        {
            if (!child) continue;
            child.transform.SetParent(notesParentInSection);
            if (!received)
            {
                sectionProperties.childrenInformation.iDList.Add(ChildId(child));
                sectionProperties.childrenInformation.positionList.Add(child.transform.localPosition);
            }
        }
        foreach (GameObject child in tempChildrensToRemove)
        {
            if (!child) continue;
            int index = sectionProperties.childrenInformation.iDList.IndexOf(ChildId(child));
            if (index >= 0)
            {
                sectionProperties.childrenInformation.iDList.RemoveAt(index);
                sectionProperties.childrenInformation.positionList.RemoveAt(index);
            }
            SectionObject childSection = child.GetComponent<SectionObject>();
            child.transform.SetParent(childSection ? childSection.actualSectionParent : FindFirstObjectByType<NewNoteSystemManager>().notesParent.transform);
        }
        tempChildrensToAdd.Clear();
        tempChildrensToRemove.Clear();
    }

    private static string ChildId(GameObject child)
    {
        SectionObject section = child.GetComponent<SectionObject>();
        return section ? section.sectionProperties.id : child.GetComponent<NoteGestion>().note.id;
    }
}
