using UnityEngine;

/// <summary>
/// Shows and hides the lobby's detail panel.
/// </summary>
public class RightPanelManager : MonoBehaviour
{
    public GameObject panel;

    public void ShowPanel()
    {
        panel.SetActive(true);
    }

    public void HidePanel()
    {
        panel.SetActive(false);
    }
}
