using UnityEngine;

/// <summary>
/// The frame that marks the selected lobby widget.
/// </summary>
public class WidgetSelectFeedBack : MonoBehaviour
{
    public GameObject frame;

    public void SetSelectFeedBack(Transform widget)
    {
        frame.transform.SetParent(widget, false);
        frame.transform.localPosition = Vector3.zero;
        frame.SetActive(true);
    }

    public void Reset()
    {
        frame.SetActive(false);
        frame.transform.SetParent(transform, false);
    }
}
