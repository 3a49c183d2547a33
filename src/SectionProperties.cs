using System;
using UnityEngine;

/// <summary>
/// A section as it is sent to the server.
/// </summary>
[Serializable]
public class SectionProperties
{
    public string name;
    public string id;
    public string color;
    public Vector3 position;
    public Vector2 size;
    public SectionChildrenList childrenInformation = new SectionChildrenList();
    public bool isPicked;
    public string parentId;
}
