using UnityEngine;

/// <summary>
/// The section's settings panel: a click on a section opens it for that section, and its buttons
/// rename and recolour (through the modify panel) or delete that section.
/// </summary>
public class SectionPanel : MonoBehaviour
{
    public GameObject sectionSettings;
    public SectionManager sectionManager;
    public GameObject actualSection;

    public void ShowSettings(GameObject section)
    {
        actualSection = section;
        sectionSettings.SetActive(true);
    }

    public void ModifySection()
    {
        sectionManager.SetModifyPanel(actualSection);
        sectionSettings.SetActive(false);
    }

    public void DeleteSection()
    {
        sectionManager.DestroyLocalSection(actualSection);
    }
}
