/*
 * Swaps this button's own Image colour on pointer hover and exit. Each call reads the stored
 * "Mode" preference, so the light or dark pair always matches the current setting. With
 * dangerousUse set, it also recolours a linked text and icon using one pair of colours that
 * ignores the mode.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommentColor : MonoBehaviour
{
    [Header("Classic Use")]
    public Color normalLight;
    public Color normalDark;
    public Color hoverLight;
    public Color hoverDark;

    int currentMode;
    Color nextColor;

    [Header("Dangerous Use")]
    public bool dangerousUse = false;
    public TextMeshProUGUI text;
    public Image icon;
    public Color hoverColor;
    public Color normalColor;

    public void ChangeColorOnHover()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // Mode 0 selects hoverLight. PlayerPrefs also returns 0 when the key was never saved; any
        // other value selects hoverDark.
        nextColor = currentMode == 0 ? hoverLight : hoverDark;

        GetComponent<Image>().color = nextColor;

        if (!dangerousUse)
            return;

        text.color = hoverColor;
        icon.color = hoverColor;
    }

    public void ChangeColorOnExit()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? normalLight : normalDark;

        GetComponent<Image>().color = nextColor;

        if (!dangerousUse)
            return;

        text.color = normalColor;
        icon.color = normalColor;
    }
}
