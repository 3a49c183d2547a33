/*
 * Fills the emoji keyboard with one button per emoji read from a JSON text asset. The mobile or
 * desktop container set is chosen from the GameManager's platform string. Emojis are sorted by
 * sort_order first, so buttons within each category appear in that order. Each button's text
 * becomes a TextMeshPro sprite tag named by the lowercased unified code.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class EmojiKeyboardLoader : MonoBehaviour
{
    public GameObject buttonPrefab;
    public List<Transform> containerListMobile;
    public List<Transform> containerListDesktop;
    public Transform buttonContainer;
    
    public TextAsset jsonData;

    public void LoadEmoji()
    {
        GameManager gameManager = FindObjectOfType<GameManager>();

        // Any platform value other than "Mobile" uses the desktop list. Either list needs nine
        // containers, indexed in the order of the categories below.
        List<Transform> containers = containerListDesktop;
        if (gameManager.plateforme == "Mobile")
            containers = containerListMobile;

        List<Emoji> emojis = JsonHelper.FromJson<Emoji>(jsonData.text).ToList();

        emojis.Sort((e1, e2) => e1.sort_order.CompareTo(e2.sort_order));

        foreach(Emoji emoji in emojis)
        {
            // A category missing from this switch leaves buttonContainer unchanged. That emoji
            // then goes into the previous emoji's container, or into the inspector-set container
            // if it comes first.
            switch(emoji.category)
            {
                case "Smileys & Emotion":
                    buttonContainer = containers[0];
                    break;
                case "People & Body":
                    buttonContainer = containers[1];
                    break;
                case "Animals & Nature":
                    buttonContainer = containers[2];
                    break;
                case "Food & Drink":
                    buttonContainer = containers[3];
                    break;
                case "Travel & Places":
                    buttonContainer = containers[4];
                    break;
                case "Activities":
                    buttonContainer = containers[5];
                    break;
                case "Objects":
                    buttonContainer = containers[6];
                    break;
                case "Symbols":
                    buttonContainer = containers[7];
                    break;
                case "Flags":
                    buttonContainer = containers[8];
                    break;
            }



            GameObject button = Instantiate(buttonPrefab, buttonContainer);
            TextMeshProUGUI textMeshProUGUI = button.GetComponent<TextMeshProUGUI>();

            textMeshProUGUI.text = "<sprite name=\"" + emoji.unified.ToLower() + "\">";
        }
    }

    [System.Serializable]
    public class EmojiList
    {
        public List<Emoji> emojis;
    }
}
