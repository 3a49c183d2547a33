/*
 * Keeps a TextMeshPro input field's raw text in step with a caret that counts each emoji sprite
 * tag as one character. The list of (visible position, raw length) pairs is the shared state.
 * CheckAllString fills it from existing text when it is empty, and CutNewText and
 * DeleteCharInString update it on each insert or backspace. CheckNewTextWithEmojiAllreadyInString
 * uses it to turn the caret into a raw string index. Start loads the emoji table from the JSON
 * TextAsset into a dictionary keyed by unified code.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EmojiDetector : MonoBehaviour
{
    public TextAsset emojiData;

    /// <summary>
    /// Each entry is (caret position of the emoji, length of its text in the raw string), so a
    /// 25-character tag counts as one caret step.
    /// </summary>
    public List<(int, int)> listOfEmojiDataInNoteString = new List<(int, int)>();

    public Dictionary<string, Emoji> emojiDictionary = new Dictionary<string, Emoji>();

    private TMP_InputField inputField;
    public int caretPosition;
    public bool isChanged;
    public string validText = "";
    private string[] needToAddTwoZeroInFront = { "23", "2A", "30", "31", "32", "33", "34", "35", "36", "37", "38", "39", "A9", "AE" };

    private void Start()
    {
        caretPosition = 0;
        LoadEmojiData();
    }

    // Méthode pour charger les données des émojis dans le dictionnaire
    private void LoadEmojiData()
    {
        var emojiList = JsonHelper.FromJson<Emoji>(emojiData.text);
        foreach (var emoji in emojiList)
        {
            // Utilisez le champ "unified" comme clé unique pour chaque émoji dans le dictionnaire
            string unifiedCode = emoji.unified;
            // Assurez-vous qu'il n'y a pas de doublon avant d'ajouter
            if (!emojiDictionary.ContainsKey(unifiedCode))
            {
                emojiDictionary.Add(unifiedCode, emoji);
            }
        }
    }

    /// <summary>
    /// On the first call only the field is stored and validText keeps its value; later calls resync
    /// validText from the field. The letter is stripped of invisible characters, inserted at the
    /// caret's raw index and written back, and the caret is restored one step further.
    /// </summary>
    public void CheckInputField(TMP_InputField newInputField, string letter)
    {
        if (!inputField)
        {
            inputField = newInputField;
        }
        else
        {
            inputField = newInputField;
            validText = inputField.text;
        }
        // Read before CutNewText, which maps this caret and advances it.
        caretPosition = inputField.caretPosition;
        validText = CutNewText(CleanInput(letter));
        inputField.text = validText;
        replaceCaret(caretPosition);
        isChanged = false;
    }

    /// <summary>
    /// Setting both selection ends to the caret collapses any selection.
    /// </summary>
    private void replaceCaret(int position)
    {
        inputField.caretPosition = position;
        inputField.selectionAnchorPosition = position;
        inputField.selectionFocusPosition = position;
    }

    /// <summary>
    /// Rebuilds the list from tags already in the field, only while it is empty. Example:
    /// 25-character tags at raw 3 and raw 30 give entries (3,25) and (30-24=6,25), because the
    /// first tag counts as one caret step.
    /// </summary>
    public void CheckAllString(TMP_InputField textToCheck)
    {
        if (listOfEmojiDataInNoteString.Count == 0)
        {
            string textToCheckString = textToCheck.text;
            for (int i = 0; i < textToCheckString.Length; i++)
            {
                if (textToCheckString[i] == '<')
                {
                    string stringToCheck = textToCheckString.Substring(i, textToCheckString.Length - i);
                    string stringForCount = "";
                    for (int j = 0; j < stringToCheck.Length; j++)
                    {
                        stringForCount += stringToCheck[j];
                        if (stringToCheck[j] == '>')
                        {
                            // Tags shorter than 21 characters or without "sprite name=" are not
                            // recorded but are still jumped over.
                            if (stringForCount.Length >= 21 && stringForCount.Contains("sprite name="))
                            {
                                if (listOfEmojiDataInNoteString.Count == 0)
                                {
                                    listOfEmojiDataInNoteString.Add((i, stringForCount.Length));
                                }
                                else
                                {
                                    int savedPos = 0;
                                    for (int l = 0; l < listOfEmojiDataInNoteString.Count; l++)
                                    {
                                        savedPos = savedPos + listOfEmojiDataInNoteString[l].Item2 - 1;
                                    }

                                    listOfEmojiDataInNoteString.Add((i - savedPos, stringForCount.Length));
                                }
                            }
                            // Moves i to the '>' so the outer increment resumes after the tag;
                            // setting j ends the inner scan.
                            i = i + j;
                            j = stringToCheck.Length;
                        }
                        else if (stringToCheck[j] == '<' && stringForCount.Length > 1)
                        {
                            // A second '<' before any '>' means the first was not a tag; i lands
                            // just before it, so the outer increment restarts the scan there.
                            i = i + j - 1;
                            j = stringToCheck.Length;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the character before the caret, or the whole tag if an emoji sits there. Example:
    /// emoji (2,25) and caret 3 give raw index 27, then start 27-25=2, and 25 characters are
    /// removed.
    /// </summary>
    public void DeleteCharInString(TMP_InputField newInputField)
    {
        if (!inputField)
        {
            inputField = newInputField;
        }
        else
        {
            inputField = newInputField;
            validText = inputField.text;
        }
        // The caret is where the user left it, which may have moved since the last edit.
        caretPosition = inputField.caretPosition;
        int posToReplace = CheckNewTextWithEmojiAllreadyInString();
        bool listWasPresent = false;
        
        for (int i = 0; i < listOfEmojiDataInNoteString.Count; i++)
        {
            if (listOfEmojiDataInNoteString[i].Item1 == (newInputField.caretPosition - 1))
            {
                posToReplace = posToReplace - listOfEmojiDataInNoteString[i].Item2;
                listWasPresent = true;
                validText = validText.Remove(posToReplace, listOfEmojiDataInNoteString[i].Item2);
                listOfEmojiDataInNoteString.Remove(listOfEmojiDataInNoteString[i]);
                UpdateListOfEmojiData(caretPosition, -1);
                i = listOfEmojiDataInNoteString.Count;
            }
        }

        if (!listWasPresent)
        {
            validText = validText.Remove(posToReplace - 1, 1);
            UpdateListOfEmojiData(caretPosition, -1);
        }
        caretPosition--;
        replaceCaret(caretPosition);
    }

    private string CleanInput(string input)
    {
        // Supprime les espaces de largeur nulle (caractères invisibles)
        string[] hiddenCharacters = { "\u200B", "\u200C", "\u200E", "\u200F", "\u2028", "\u2029", "\uFEFF" };
        foreach (var hiddenChar in hiddenCharacters)
        {
            input = input.Replace(hiddenChar, "");
        }
        return input;
    }

    /// <summary>
    /// The raw index is taken before entries shift. Then entries at or after the caret move up one,
    /// and a multi-character insert such as a sprite tag is recorded at the caret.
    /// </summary>
    public string CutNewText(string modifiedText)
    {
        int modifiedTextPos = CheckNewTextWithEmojiAllreadyInString();
        UpdateListOfEmojiData(caretPosition, 1);
        if (modifiedText.Length > 1)
        {
            listOfEmojiDataInNoteString.Add((caretPosition, modifiedText.Length));
        }
        validText = validText.Insert(modifiedTextPos, modifiedText);
        caretPosition++;
        return validText;
    }

    /// <summary>
    /// step is +1 after an insert and -1 after a deletion.
    /// </summary>
    private void UpdateListOfEmojiData(int newPos, int step)
    {
        for (int i = 0; i < listOfEmojiDataInNoteString.Count; i++)
        {
            // Entries at or after the edit point shift by step; earlier ones keep their index.
            if (newPos <= listOfEmojiDataInNoteString[i].Item1) // Item1 == emojiPos
            {
                listOfEmojiDataInNoteString[i] = (listOfEmojiDataInNoteString[i].Item1 + step, listOfEmojiDataInNoteString[i].Item2);
            }
        }
    }

    /// <summary>
    /// Adds Item2-1 for each emoji before the caret. Example: caret 5 with emoji (2,25) gives
    /// 5+24=29.
    /// </summary>
    public int CheckNewTextWithEmojiAllreadyInString()
    {
        int posToPut = caretPosition;
        if (listOfEmojiDataInNoteString.Count > 0)
        {
            for (int i = 0; i < listOfEmojiDataInNoteString.Count; i++)
            {
                if (listOfEmojiDataInNoteString[i].Item1 < caretPosition)
                {
                    posToPut = posToPut + listOfEmojiDataInNoteString[i].Item2 - 1;
                }
            }
        }
        return posToPut;
    }
}
