using System;
using UnityEngine;

/// <summary>
/// A section as it is sent to the server. childrenInformation stays null when a message leaves it
/// out, so an update without it keeps the section's children.
/// </summary>
[Serializable]
public class SectionProperties
{
    public string name;
    public string id;
    public string color;
    public Vector3 position;
    public Vector2 size;
    public SectionChildrenList childrenInformation;
    public bool isPicked;
    public string parentId;
}
