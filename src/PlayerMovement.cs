using UnityEngine;

/// <summary>
/// Its two setters only log an error and store a flag that nothing reads.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    private bool objectSelected = false;
    private bool panelActivated = false;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    void PanCamera()
    {
    }

    public void SetObjectSelected(bool status)
    {
        
        Debug.LogError("Ask Morgan, not supposed to be called");
        objectSelected = status;
    }

    public void SetPanelActivated(bool status)
    {
        Debug.LogError("Ask Morgan, not supposed to be called");
        panelActivated = status;
    }
}
