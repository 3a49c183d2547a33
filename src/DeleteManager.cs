using System;
using UnityEngine;

/// <summary>
/// The confirmation panel: Confirm hands the stored value to the stored action, Cancel only closes.
/// </summary>
public class DeleteManager : MonoBehaviour
{
    public GameObject panel;
    private string info;
    private Action<string> onConfirm;

    public void SetInfo(string value, Action<string> callback)
    {
        info = value;
        onConfirm = callback;
    }

    public void ShowPanel()
    {
        panel.SetActive(true);
    }

    public void Confirm()
    {
        panel.SetActive(false);
        onConfirm?.Invoke(info);
    }

    public void Cancel()
    {
        panel.SetActive(false);
    }
}
