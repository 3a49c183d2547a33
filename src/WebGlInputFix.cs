using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// The component removes itself in Start, so OnPointerDown can only run before the first frame.
/// </summary>
public class WebGlInputFix : MonoBehaviour, IPointerDownHandler
{
    private TMP_InputField inputField;

    void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
    }

    // Start is called before the first frame update
    void Start()
    {
        Destroy(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
