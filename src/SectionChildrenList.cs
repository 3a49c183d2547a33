using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ids of a section's children, with their local positions at the same index.
/// </summary>
[Serializable]
public class SectionChildrenList
{
    public List<string> iDList = new List<string>();
    public List<Vector3> positionList = new List<Vector3>();
}
