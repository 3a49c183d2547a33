using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the lobby's widgets by brainstorm id, with their names.
/// </summary>
public class SearchBrainstorm : MonoBehaviour
{
    private readonly Dictionary<int, (GameObject widget, string name)> brainstorms = new Dictionary<int, (GameObject, string)>();

    public void AddBrainstormToList(GameObject widget, string name, int idBrainstorm)
    {
        brainstorms[idBrainstorm] = (widget, name);
    }

    public GameObject GetBrainstormObject(int idBrainstorm)
    {
        return brainstorms.TryGetValue(idBrainstorm, out var entry) ? entry.widget : null;
    }

    public void RemoveBrainstormFromList(int idBrainstorm)
    {
        brainstorms.Remove(idBrainstorm);
    }
}
