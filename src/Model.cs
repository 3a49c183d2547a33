using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Represents a voting model with selectable options, including KANO, SWOT, POID/TOP, and YN models.
/// </summary>
public class Model : MonoBehaviour, IPointerClickHandler,IPointerDownHandler
{
    public VoteModelType modelType;

    public Sprite modelImage;

    public Image button;

    public TextMeshProUGUI text;

    private bool isModelSelected = false;

    public ModelPicker modelPicker;

    public LightDarkObjectState lightDarkObject;
    public LightDarkObjectState textLightDark;

    // Start is called before the first frame update
    void Start()
    {
      
    }



    /// <summary>
    /// Invoked when a pointer click event occurs on the model.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        HandleClick(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        HandleClick(eventData);
    }

    /// <summary>
    /// Sets the model as selected and updates the visual state.
    /// </summary>
    private void HandleClick(PointerEventData eventData)
    {
        // Both click and pointer-down route here, so one tap can select the same model twice;
        // selecting is idempotent, so this is harmless.
        RectTransform rectTransform = GetComponent<RectTransform>();

        // Selection happens only when the press position maps into this rect, which filters out
        // events bubbling from outside its bounds.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out Vector2 localPoint))
        {
            // Point à l'intérieur du RectTransform
            SelectModel();
            modelPicker.ChangeModel(this.modelImage, this.modelType);
            // Unselecting the others after selecting this one keeps exactly one model highlighted
            // in the picker.
            modelPicker.UnselectButtons(this.gameObject);
        }
    }

    public void SelectModel()
    {
        this.isModelSelected = true;
        this.lightDarkObject.SetState(true);
        this.textLightDark.SetState(true);

         // Mode 0 is light; a selected model uses the "second" colour of the current mode.
         this.button.color = lightDarkObject.GetCurrentMode() == 0
            ? this.lightDarkObject.GetSecondLightColor()
            : this.lightDarkObject.GetSecondDarkColor();

        this.text.color = textLightDark.GetCurrentMode() == 0
            ? this.textLightDark.GetSecondLightColor()
            : this.textLightDark.GetSecondDarkColor();
    }

    /// <summary>
    /// Unselects the model, restoring its original visual state.
    /// </summary>
    public void UnselectModel()
    {
        this.isModelSelected = false;
        this.lightDarkObject.SetState(false);
        this.textLightDark.SetState(false);

        this.button.color = lightDarkObject.GetCurrentMode() == 0
            ? this.lightDarkObject.GetLightColor()
            : this.lightDarkObject.GetDarkColor();

        this.text.color = textLightDark.GetCurrentMode() == 0
            ? this.textLightDark.GetLightColor()
            : this.textLightDark.GetDarkColor();
    }


    /// <summary>
    /// Reapplies colours after a light/dark switch, keeping the selected or unselected look.
    /// </summary>
    public void ChangeColor()
    {
        if (this.isModelSelected)
        {
            this.button.color = lightDarkObject.GetCurrentMode() == 0
                ? this.lightDarkObject.GetSecondLightColor()
                : this.lightDarkObject.GetSecondDarkColor();

            // As in SelectModel, the selected text takes the current mode's second colour.
            this.text.color = textLightDark.GetCurrentMode() == 0
                ? this.textLightDark.GetSecondLightColor()
                : this.textLightDark.GetSecondDarkColor();

        }else{
            this.button.color = lightDarkObject.GetCurrentMode() == 0
                ? this.lightDarkObject.GetLightColor()
                : this.lightDarkObject.GetDarkColor();

               this.text.color = textLightDark.GetCurrentMode() == 0
                ? this.textLightDark.GetLightColor()
                : this.textLightDark.GetDarkColor();

        }
    }
}
