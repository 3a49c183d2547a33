/*
 * Fills and opens the anonymous-note confirm canvas. Start takes the canvas from the ViewManager
 * and finds its Image and text, and SetAnonymousCanvas copies a note's colour and text into them
 * and hands the note to the canvas's AnonymousManager, so Start must run before it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OrganisatorManager : MonoBehaviour
{
    public GameObject confirmAnonymousCanvas;
    private ViewManager viewBrainstormManager;
    private ColorConverter colorConverter;
    
    [SerializeField] private Image canvasImage;
    [SerializeField] private TextMeshProUGUI canvasText;

    void Start()
    {
        viewBrainstormManager = FindObjectOfType<ViewManager>();
        colorConverter = FindObjectOfType<ColorConverter>();
        confirmAnonymousCanvas = viewBrainstormManager.anonymousCanvas;
        GetCanvasObject();
    }

    private void GetCanvasObject()
    {
        // Takes the first Image under the first VerticalLayoutGroup, so the canvas layout decides
        // which element gets the note colour.
        canvasImage = confirmAnonymousCanvas.GetComponentInChildren<VerticalLayoutGroup>().GetComponentInChildren<Image>();
        canvasText = canvasImage.GetComponentInChildren<TextMeshProUGUI>();
    }

    public void SetAnonymousCanvas(NewNoteProperties noteProperties)
    {
        canvasImage.color = colorConverter.StringToColor(noteProperties.color);
        canvasText.text = noteProperties.text;
        confirmAnonymousCanvas.SetActive(true);
        confirmAnonymousCanvas.GetComponent<AnonymousManager>().actualNoteInPanel = noteProperties;
    }
}
