/*
 * On mobile, hooks the attached input field so that selecting it opens the in-game keyboard and
 * runs the emoji check on its text. Separately, it colours a preview text through the colour
 * converter, based on either the create image or the update image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class InputFieldPreviewTextColor : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textPreview;

    [SerializeField] private ColorConverter colorConverter;

    [SerializeField] private Image CreateImage;
    [SerializeField] private Image UpdateImage;

    private WS_Client client;
    private TMP_InputField inputField;

    private void Start()
    {
        client = FindObjectOfType<WS_Client>();

        if (client.plateforme == "Mobile")
        {
            inputField = GetComponent<TMP_InputField>();

            inputField.onSelect.AddListener(delegate { client.gameManager.keyboardManager.OpenKeyboard(inputField); });
            inputField.onSelect.AddListener(delegate { client.gameManager.emojiDetector.CheckAllString(inputField); });
        }
    }
    
    public void UpdatePreviewTextColor(int value)
    {
        // A value of 0 reads CreateImage; any other value reads UpdateImage.
        textPreview.color = colorConverter.ChangeTextColor((value == 0 ? CreateImage : UpdateImage).color);
    }
}
