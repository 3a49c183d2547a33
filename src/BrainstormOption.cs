/*
 * Moves this object under the assigned parent at start and then hides it; HidePanel deactivates it
 * again.
 */
using UnityEngine;

public class BrainstormOption : MonoBehaviour
{
    public Transform parent;
    void Start()
    {
        gameObject.transform.SetParent(parent);
        HidePanel();
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
