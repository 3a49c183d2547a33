/*
 * Deactivates its own GameObject, hiding the panel when called.
 */
using UnityEngine;

public class ManagerPanelImage : MonoBehaviour
{
    public void HidePanel()
    {
        this.gameObject.SetActive(false);
    }
}
