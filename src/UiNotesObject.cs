/*
 * Holds one list entry's visuals, its pin for the options menu, the source note id, and its
 * ownership and visibility flags.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiNotesObject : MonoBehaviour
{
    public Image noteShape;
    public TextMeshProUGUI noteTMP;
    public TextMeshProUGUI creatorNameTMP;
    public ResizeUiNote noteResize;
    public Transform pin;
    public string baseNoteId;
    public bool isMine;
    public bool isVisible;
}
