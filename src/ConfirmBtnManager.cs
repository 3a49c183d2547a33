/*
 * Keeps a confirm button in step with its input field. checkInputField enables the button when the
 * field has text and disables it when the field is empty. In both cases it forwards the text to
 * the note system manager if one is set; non-empty text is forwarded only while this object is
 * active. Enabling from a disabled state starts the note effect's visual sign, and disabling stops
 * the sign and turns the effect off. Start runs the check once so the button matches the field's
 * initial text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfirmBtnManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI confirmTextBtn;
    [SerializeField] private Button confirmBtn;
    [SerializeField] private TMP_InputField confirmInputField;

    [SerializeField] private Color enabledDarkColor;
    [SerializeField] private Color enabledLightColor;
    [SerializeField] private Color disabledDarkColor;
    [SerializeField] private Color disabledLightColor;

    [SerializeField] private NewNoteSystemManager noteSystemManager;
    [SerializeField] private NoteEffect noteEffect;

    private void Start()
    {
        checkInputField();
    }

    void EnableBtn()
    {
        Color color = PlayerPrefs.GetInt("Mode") == 0 ? enabledDarkColor : enabledLightColor;

        confirmTextBtn.color = color;

        // This is checked before interactable is set to true, so the sign plays only on a
        // disabled-to-enabled change and not on every keystroke.
        if (noteEffect != null && !confirmBtn.interactable)
        {
            noteEffect.enabled = true;
            noteEffect.PlayVisualSign();
        }

        confirmBtn.interactable = true;
    }

    void DisableBtn()
    {
        Color color = PlayerPrefs.GetInt("Mode") == 0 ? disabledDarkColor : disabledLightColor;

        confirmTextBtn.color = color;

        confirmBtn.interactable = false;

        if (noteEffect != null)
        {
            noteEffect.StopVisualSign();
            noteEffect.enabled = false;
        }
    }

    public void checkInputField()
    {
        if (confirmInputField.text.Length > 0)
        {
            if (!confirmBtn.interactable)
            {
                EnableBtn();
            }

            if (noteSystemManager && gameObject.activeSelf)
            {
                noteSystemManager.NewText(confirmInputField.text);
            }
        }
        else
        {
            DisableBtn();
            if (noteSystemManager)
            {
                noteSystemManager.NewText(confirmInputField.text);
            }
        }
    }
}
