using TMPro;
using UnityEngine;
using UnityEngine.Android;

/// <summary>
/// The on-screen keyboard of a portrait screen; EmojiDetector does the edits, so an emoji counts as
/// one character. Keeps the first WS_Client found in the scene when Start runs. A client created
/// later is not picked up.
/// </summary>
public class KeyboardManager : MonoBehaviour
{
    public static KeyboardManager Instance;

    private TMP_InputField textBox;

    private WS_Client wsClient;

    private TouchScreenKeyboard keyboard;
    
    [SerializeField]
    private GameManager gameManager;

    public GameObject keyboardPanel;

    void Start()
    {
        wsClient = FindFirstObjectByType<WS_Client>();
    }

    void Update()
    {

    }
    /// <summary>
    /// On a portrait screen the on-screen keyboard opens for the selected field.
    /// </summary>
    public void OpenKeyboard(TMP_InputField inputField)
    {
        if (gameManager.plateforme != "Mobile")
        {
            return;
        }
        textBox = inputField;
        keyboardPanel.SetActive(true);
    }

    public void CloseKeyboard()
    {
        keyboardPanel.SetActive(false);
    }

    /// <summary>
    /// Deletes the character before the caret, or the whole emoji there.
    /// </summary>
    public void DeleteLetter()
    {
        if (textBox && textBox.caretPosition > 0)
        {
            // The detector edits its copy of the text; the field takes it back with the caret.
            gameManager.emojiDetector.DeleteCharInString(textBox);
            textBox.text = gameManager.emojiDetector.validText;
            textBox.caretPosition = gameManager.emojiDetector.caretPosition;
        }
    }

    /// <summary>
    /// Inserts a letter, or an emoji's sprite tag, at the caret.
    /// </summary>
    public void AddLetter(string letter)
    {
        if (textBox)
        {
            gameManager.emojiDetector.CheckInputField(textBox, letter);
        }
    }

    /// <summary>
    /// Ends the edit as the return key does, and closes the keyboard.
    /// </summary>
    public void SubmitWord()
    {
        if (textBox)
        {
            textBox.onSubmit.Invoke(textBox.text);
        }
        CloseKeyboard();
    }
}
