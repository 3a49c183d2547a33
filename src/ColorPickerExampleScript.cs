using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The note colour picker: ChooseColorButtonClick opens it, or closes it when given true (after
/// the note is confirmed); a colour button hands its colour to the preview.
/// </summary>
public class ColorPickerExampleScript : MonoBehaviour
{
    public GameObject picker;
    public Image preview;

    public void ChooseColorButtonClick(bool close)
    {
        picker.SetActive(!close && !picker.activeSelf);
    }

    public void ChooseColor(Image colorButton)
    {
        preview.color = colorButton.color;
    }
}
