using UnityEngine;

/// <summary>
/// The note colour picker: ChooseColorButtonClick opens it, or closes it when given true (after
/// the note is confirmed).
/// </summary>
public class ColorPickerExampleScript : MonoBehaviour
{
    public GameObject picker;

    public void ChooseColorButtonClick(bool close)
    {
        picker.SetActive(!close && !picker.activeSelf);
    }
}
