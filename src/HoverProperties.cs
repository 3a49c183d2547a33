/*
 * Recolours this object's TextMeshProUGUI or Image, depending on the type its LightDarkObject
 * reports. Hovering applies the hover colour for the current mode, and leaving restores that
 * object's own light or dark colour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HoverProperties : MonoBehaviour
{
    public Color hoverLightColor;
    public Color hoverDarkColor;
    public LightDarkObject lightDarkObject;

    public void ChangeHoverColor(bool isHover)
    {
        switch (lightDarkObject.GetObjectType())
        {
            case LightDarkObject.Type.Text:
                // In both branches mode 0 takes the light variant. The component being read must
                // sit on this same object.
                GetComponent<TextMeshProUGUI>().color = isHover 
                    ? lightDarkObject.GetCurrentMode() == 0 ? hoverLightColor : hoverDarkColor
                    : lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetLightColor() : lightDarkObject.GetDarkColor();
                break;
            case LightDarkObject.Type.Image:
                GetComponent<Image>().color = isHover
                    ? lightDarkObject.GetCurrentMode() == 0 ? hoverLightColor : hoverDarkColor
                    : lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetLightColor() : lightDarkObject.GetDarkColor();
                break;
        }
    }
}
