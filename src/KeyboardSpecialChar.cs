/*
 * Highlights a key by showing its fill while the pointer is over it. On entry it copies this key's
 * label into the shared controller's specialChar.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardSpecialChar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject keyFill;
    public KeyboardButtonController keyboardButtonController;
    private void Start()
    {
        // OnEnable runs before Start on first activation, so keyFill must already be set in the
        // inspector then. Start later replaces it with child 1.
        keyFill = gameObject.transform.GetChild(1).gameObject;
    }

    private void OnEnable()
    {
        keyFill.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        keyFill.SetActive(true);
        keyboardButtonController.specialChar = gameObject.GetComponent<KeyboardButtonController>().containerText.text;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        keyFill.SetActive(false);
    }
}
