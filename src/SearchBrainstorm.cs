/*
 * Maps brainstorm ids to their lobby widgets. Adding an id already present replaces its widget,
 * and looking up an unknown id returns null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the lobby's widgets by brainstorm id.
/// </summary>
public class SearchBrainstorm : MonoBehaviour
{
    private readonly Dictionary<int, GameObject> brainstorms = new Dictionary<int, GameObject>();

    public void AddBrainstormToList(GameObject widget, string name, int idBrainstorm)
    {
        brainstorms[idBrainstorm] = widget;
    }

    public GameObject GetBrainstormObject(int idBrainstorm)
    {
        return brainstorms.TryGetValue(idBrainstorm, out var widget) ? widget : null;
    }

    public void RemoveBrainstormFromList(int idBrainstorm)
    {
        // Removing an unknown id does nothing, and the widget object itself is not destroyed.
        brainstorms.Remove(idBrainstorm);
    }
}
