/*
 * Hides the note creation and edit panels when the object wakes, before any Start runs.
 */
using UnityEngine;

public class PanelInformation : MonoBehaviour
{
    public GameObject panelCreerNote;
    public GameObject panelModifierNote;
    void Awake()
    {
        panelCreerNote.SetActive(false);
        panelModifierNote.SetActive(false);
    }
}
