/*
 * Drives the note-creation panel. OpenPanel resets the preview and blocks camera interaction
 * before showing the panel, and ClosePanel hides it and restores interaction. Confirm passes the
 * preview colour and the anonymous switch to the note system manager, submits with "create",
 * closes the panel and stops the note effect's hint.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CreatorNote : MonoBehaviour
{
    public Button confirmBtn;
    public NewNoteSystemManager newNoteSystemManager;
    public GameObject switchAnonym;
    public ColorPickerExampleScript colorPicker;
    public NoteEffect noteEffect;
    public CameraController cameraController;

    public Image notePreview;
    public Image notePreviewBack;
    public Image notePreviewBackMask;
    public TMP_InputField noteText;

    public void OpenPanel()
    {
        Reset();
        cameraController.SetCanInteract(false);
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        cameraController.SetCanInteract(true);
    }

    public void Confirm()
    {
        confirmBtn.interactable = false;

        newNoteSystemManager.NewColor(notePreview);
        newNoteSystemManager.NewAnonymeState(switchAnonym);
        newNoteSystemManager.ConfirmNote("create");

        colorPicker.ChooseColorButtonClick(true);

        ClosePanel();

        cameraController.SetCanInteract(true);

        noteEffect.PublishWithButton();
    }

    public void Reset()
    {
        notePreview.color = Color.white;
        // noteShapes must hold at least one sprite. Index 0 is applied to the preview and to both
        // back layers so all three share one shape.
        notePreview.sprite = newNoteSystemManager.noteShapes[0];
        notePreviewBack.sprite = newNoteSystemManager.noteShapes[0];
        notePreviewBackMask.sprite = newNoteSystemManager.noteShapes[0];
        noteText.text = "";
    }
}
