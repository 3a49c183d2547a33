/*
 * Extends the light/dark component with a second colour pair that replaces the normal pair while
 * secondState is true. Only the Text and Image handlers consult that flag; every other handler
 * repeats the base behaviour and ignores it. SetState just stores the flag, so the new colours
 * appear on the next mode-change event or the next OnEnable, not immediately. Subscription follows
 * the base pattern: apply once on enable, subscribe, and unsubscribe on disable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LightDarkObjectState : LightDarkObject
{
    /// <summary>
    /// False by default, so a freshly loaded object uses LightColor and darkColor until
    /// SetState(true) is called.
    /// </summary>
    private bool secondState;

    [Header("Second Color")]
    [SerializeField] protected Color secondDarkColor;
    [SerializeField] protected Color secondLightColor;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Does not repaint; an immediate change needs a handler to run, for example by re-enabling the
    /// object or raising a mode change.
    /// </summary>
    public void SetState(bool state)
    {
        secondState = state;
    }

    public Color GetSecondLightColor()
    {
        return secondLightColor;
    }

    public Color GetSecondDarkColor()
    {
        return secondDarkColor;
    }

    /// <summary>
    /// Delegates built from these virtual methods bind to this class's overrides, so the event
    /// reaches the second-state logic.
    /// </summary>
    protected override void OnEnable()
    {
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

    /// <summary>
    /// Mirrors OnEnable case for case, so each handler added there is removed here.
    /// </summary>
    protected override void OnDisable()
    {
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

    protected override void ChangeTextMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // This is a two-level choice: secondState picks the pair, then Mode picks light or dark
        // within it. Example: secondState true with Mode 1 gives secondDarkColor, and secondState
        // false with Mode 0 gives LightColor.
        nextColor = secondState ? currentMode == 0 ? secondLightColor : secondDarkColor : currentMode == 0 ? LightColor : darkColor;

        GetComponent<TextMeshProUGUI>().color = nextColor;
    }

    /// <summary>
    /// Change the color of the 3D text
    /// </summary>
    protected override void ChangeText3DMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // There is no secondState check here, so 3D text keeps the normal pair even in the second
        // state.
        nextColor = currentMode == 0 ? LightColor : darkColor;

        GetComponent<TextMeshPro>().color = nextColor;
    }

    protected override void ChangeImageMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // Uses the same two-level choice as the text handler: the pair by secondState, then the
        // shade by Mode.
        nextColor = secondState ? currentMode == 0 ? secondLightColor : secondDarkColor : currentMode == 0 ? LightColor : darkColor;

        GetComponent<Image>().color = nextColor;
    }

    protected override void ChangeRawImageMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // The raw image, camera, icon, sprite, shadow and outline handlers all ignore secondState
        // and use the normal pair.
        nextColor = currentMode == 0 ? LightColor : darkColor;

        GetComponent<RawImage>().color = nextColor;
    }

    protected override void ChangeCameraMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;
        GetComponent<Camera>().backgroundColor = nextColor;
    }

    protected override void ChangeIconMode()
    {
        // Change Icon
        currentMode = PlayerPrefs.GetInt("Mode");
        nextIcon = currentMode == 0 ? lightIcon : darkIcon;
        GetComponent<Image>().sprite = nextIcon;

        //Change Color
        nextColor = currentMode == 0 ? LightColor : darkColor;
        GetComponent<Image>().color = nextColor;
    }

    protected override void ChangeSpriteMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;
        GetComponent<SpriteRenderer>().color = nextColor;
    }

    protected override void ChangeShadowMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        // Only inset shadows are recoloured, and always from the normal pair.
        foreach (LeTai.TrueShadow.TrueShadow shadow in GetComponents<LeTai.TrueShadow.TrueShadow>())
        {
            if (shadow.Inset)
            {
                shadow.Color = currentMode == 0 ? LightColor : darkColor;
            }
        }
    }

    protected override void ChangeOutlineMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? LightColor : darkColor;
        GetComponent<Outline>().effectColor = nextColor;
    }

    protected override void ChangeComplexImageMode()
    {
        // Change Icon
        currentMode = PlayerPrefs.GetInt("Mode");
        nextImage = currentMode == 0 ? complexImageLight : complexImageDark;
        // Swaps only the sprite and keeps the Image tint.
        GetComponent<Image>().sprite = nextImage;
    }
}
