using TMPro;
using UnityEngine;

/// <summary>
/// A key of the on-screen keyboard: a click types its label, or the special character that a
/// hovered special key set.
/// </summary>
public class KeyboardButtonController : MonoBehaviour
{
    public TextMeshProUGUI containerText;
    public string specialChar = "";

    public void TypeKey()
    {
        string letter = specialChar != "" ? specialChar : containerText.text;
        FindFirstObjectByType<GameManager>().keyboardManager.AddLetter(letter);
    }
}
