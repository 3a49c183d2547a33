using UnityEngine;

/// <summary>
/// The section's settings panel (rename, recolour, delete).
/// </summary>
public class SectionPanel : MonoBehaviour
{
    public GameObject sectionSettings;
}
