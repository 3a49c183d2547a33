/*
 * Tints the note preview image with this button's preset colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectClassicColor : MonoBehaviour
{
    public Color color;
    public Image notePreview;

    public void SetColor()
    {
        notePreview.color = color;
    }
}
