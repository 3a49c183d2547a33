/*
 * Recolours or re-skins one component on its GameObject to follow the light/dark mode stored in
 * the integer PlayerPrefs key "Mode". The inspector-chosen objectType picks a single Change…Mode
 * handler. OnEnable runs that handler once so the object matches the saved mode, then subscribes
 * it to LightDarkModeManager.OnChangeColorMode. OnDisable unsubscribes the same handler so
 * inactive objects stop reacting. Each handler re-reads the preference rather than trusting
 * currentMode, so whatever is stored when the event fires decides the result, and the getters
 * expose the configured colours, mode and type to other scripts.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LightDarkObject : MonoBehaviour
{
    [Header("Color")]
    [SerializeField] protected Color darkColor;
    [SerializeField] protected Color LightColor;

    /// <summary>
    /// Chooses which component the handlers touch; that component must sit on the same GameObject,
    /// because each handler fetches it with GetComponent.
    /// </summary>
    [SerializeField] protected Type objectType;

    /// <summary>
    /// Result of the last mode lookup, written by Start and by most handlers; the shadow and
    /// complex-image handlers leave it alone.
    /// </summary>
    protected Color nextColor;

    /// <summary>
    /// 0 means light and the handlers treat any other value as dark. It is serialized so it shows
    /// in the inspector, but Start and every handler overwrite it from PlayerPrefs.
    /// </summary>
    [SerializeField] protected int currentMode;
    public enum Type
    {
        Text,
        Image,
        RawImage,
        Camera,
        Icon,
        Sprite,
        Shadow,
        Text3D,
        Outline,
        ComplexImage
    }

    [Header("Icon")]
    [SerializeField] protected Sprite lightIcon;
    [SerializeField] protected Sprite darkIcon;

    [Header("Complex Image")]
    [SerializeField] protected Sprite complexImageDark;
    [SerializeField] protected Sprite complexImageLight;
    protected Sprite nextImage;

    protected Sprite nextIcon;

    /// <summary>
    /// Only records the colour for the saved mode and writes to no component; the visible change
    /// comes from OnEnable, which Unity runs before Start for an object enabled at load.
    /// </summary>
    protected virtual void Start()
    {
        //Get current mode
        currentMode = PlayerPrefs.GetInt("Mode");
        // Only 0 and 1 are accepted here, and any other stored value leaves nextColor untouched.
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install reads as light.
        if (currentMode != 0 && currentMode != 1)
        {
            return;
        }
        // If the mode is 0, set the color to light mode, If the mode is 1, set the color to dark mode
        nextColor = currentMode == 0 ? LightColor : darkColor;
    }

    public Color GetLightColor()
    {
        return LightColor;
    }

    public Color GetDarkColor()
    {
        return darkColor;
    }

    public int GetCurrentMode()
    {
        return currentMode;
    }

    public Type GetObjectType()
    {
        return objectType;
    }

    protected virtual void OnEnable()
    {
        // Running the handler before subscribing matters for objects enabled after a mode switch,
        // since they missed that event while disabled.
        switch (objectType)
        {
            case Type.Text:
                ChangeTextMode();
                LightDarkModeManager.OnChangeColorMode += ChangeTextMode;
                break;

            case Type.Image:
                ChangeImageMode();
                LightDarkModeManager.OnChangeColorMode += ChangeImageMode;
                break;

            case Type.Camera:
                ChangeCameraMode();
                LightDarkModeManager.OnChangeColorMode += ChangeCameraMode;
                break;

            case Type.RawImage:
                ChangeRawImageMode();
                LightDarkModeManager.OnChangeColorMode += ChangeRawImageMode;
                break;

            case Type.Icon:
                ChangeIconMode();
                LightDarkModeManager.OnChangeColorMode += ChangeIconMode;
                break;

            case Type.Sprite:
                ChangeSpriteMode();
                LightDarkModeManager.OnChangeColorMode += ChangeSpriteMode;
                break;

            case Type.Shadow:
                ChangeShadowMode();
                LightDarkModeManager.OnChangeColorMode += ChangeShadowMode;
                break;

            case Type.Text3D:
                ChangeText3DMode();
                LightDarkModeManager.OnChangeColorMode += ChangeText3DMode;
                break;
            case Type.Outline:
                ChangeOutlineMode();
                LightDarkModeManager.OnChangeColorMode += ChangeOutlineMode;
                break;
            case Type.ComplexImage:
                ChangeComplexImageMode();
                LightDarkModeManager.OnChangeColorMode += ChangeComplexImageMode;
                break;
        }
    }

    protected virtual void OnDisable()
    {
        // objectType must not change while the object is enabled, or this removes a different
        // handler from the one OnEnable added.
        switch (objectType)
        {
            case Type.Text:
                LightDarkModeManager.OnChangeColorMode -= ChangeTextMode;
                break;

            case Type.Image:
                LightDarkModeManager.OnChangeColorMode -= ChangeImageMode;
                break;

            case Type.Camera:
                LightDarkModeManager.OnChangeColorMode -= ChangeCameraMode;
                break;

            case Type.RawImage:
                LightDarkModeManager.OnChangeColorMode -= ChangeRawImageMode;
                break;

            case Type.Icon:
                LightDarkModeManager.OnChangeColorMode -= ChangeIconMode;
                break;

            case Type.Sprite:
                LightDarkModeManager.OnChangeColorMode -= ChangeSpriteMode;
                break;

            case Type.Shadow:
                LightDarkModeManager.OnChangeColorMode -= ChangeShadowMode;
                break;

            case Type.Text3D:
                LightDarkModeManager.OnChangeColorMode -= ChangeText3DMode;
                break;
            case Type.Outline:
                ChangeOutlineMode();
                LightDarkModeManager.OnChangeColorMode -= ChangeOutlineMode;
                break;
            case Type.ComplexImage:
                LightDarkModeManager.OnChangeColorMode -= ChangeComplexImageMode;
                break;
        }
    }

    protected virtual void ChangeTextMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // Example: Mode 0 gives LightColor, while Mode 1, or any other non-zero value such as 2,
        // gives darkColor.
        nextColor = currentMode == 0 ? LightColor : darkColor;

        GetComponent<TextMeshProUGUI>().color = nextColor;
    }

    /// <summary>
    /// Change the color of the 3D text
    /// </summary>
    protected virtual void ChangeText3DMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;

        // TextMeshPro is the world-space text component, unlike the TextMeshProUGUI used for
        // Type.Text.
        GetComponent<TextMeshPro>().color = nextColor;
    }

    protected virtual void ChangeImageMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;

        GetComponent<Image>().color = nextColor;
    }

    protected virtual void ChangeRawImageMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;

        GetComponent<RawImage>().color = nextColor;
    }

    protected virtual void ChangeCameraMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;
        // Sets the camera's clear colour, so the whole background follows the mode.
        GetComponent<Camera>().backgroundColor = nextColor;
    }

    protected virtual void ChangeIconMode()
    {
        // Change Icon
        currentMode = PlayerPrefs.GetInt("Mode");
        // Both sprite and tint switch, so an icon can use different artwork per mode as well as
        // different colours.
        nextIcon = currentMode == 0 ? lightIcon : darkIcon;
        GetComponent<Image>().sprite = nextIcon;

        //Change Color
        nextColor = currentMode == 0 ? LightColor : darkColor;
        GetComponent<Image>().color = nextColor;
    }

    protected virtual void ChangeSpriteMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;
        GetComponent<SpriteRenderer>().color = nextColor;
    }

    protected virtual void ChangeShadowMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // Every TrueShadow on the object is visited, but only inset ones are recoloured; outer
        // shadows keep their colour.
        foreach (LeTai.TrueShadow.TrueShadow shadow in GetComponents<LeTai.TrueShadow.TrueShadow>())
        {
            if (shadow.Inset)
            {
                shadow.Color = currentMode == 0 ? LightColor : darkColor;
            }
        }
    }

    protected virtual void ChangeOutlineMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;
        GetComponent<Outline>().effectColor = nextColor;
    }

    protected virtual void ChangeComplexImageMode()
    {
        // Change Icon
        currentMode = PlayerPrefs.GetInt("Mode");
        // Unlike the icon case, only the sprite changes and the Image tint is left as it is.
        nextImage = currentMode == 0 ? complexImageLight : complexImageDark;
        GetComponent<Image>().sprite = nextImage;
    }
}
